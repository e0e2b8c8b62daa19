/*
 * Holds a fixed stat table for 36 unit types, indexed by unit number. For each unit it stores
 * strength, dexterity, defence, three attack levels, a shooting graph and a resource type. The
 * constructor allocates every array from typeNb and fills them once through setInfo. After that
 * the table is only read through the getters. The getters index the arrays directly, so they
 * expect a unit number from 0 to 35.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Diplomatie
{
    class PersoInfo
    {
       /// <summary>
       /// STR, DEX and DEF store whole numbers, and their getters return them widened to float.
       /// </summary>
       private int[] STR;
       private int[] DEX;
       private int[] DEF;
       /// <summary>
       /// typeAttack has one row per unit and three columns, one per level read by getTypeAtt. A −1
       /// fills a level that has no entry, and getTypeAtt returns it unchanged.
       /// </summary>
       private int[,] typeAttack;
       /// <summary>
       /// Every unit starts with shooting graph 1. Only some branches replace it with 0, 2, 3 or 4.
       /// </summary>
       private int[] shootGraph;
       private int[] ressource;
       /// <summary>
       /// typeNb sizes every array and bounds the setInfo loop. Raising it adds units that get the
       /// fallback branch until a case is written for them.
       /// </summary>
       private int typeNb = 36;

        /// <summary>
        /// Constructor.
        /// </summary>
       public PersoInfo()
       {
           STR=new int[typeNb];
           DEX=new int[typeNb];
           DEF=new int[typeNb];
           typeAttack=new int[typeNb,3];
           shootGraph=new int[typeNb];
           ressource = new int[typeNb];

           // setInfo must run after the allocations above, because it writes into every array.
           setInfo();
       }
        
        /// <summary>
        /// Set the matching values, need to be change if new unit created.
        /// </summary>
       private void setInfo()
       {
           // Each unit first gets shooting graph 1 and resource −1. Its branch then overwrites
           // only what differs, so branches that do not set shootGraph keep the 1.
           for (int a = 0; a < typeNb; a++)
           {
               shootGraph[a] = 1;
               ressource[a] = -1;
               // Unit 0 and the fallback branch share attacks 0, 10 and 20. They are the only
               // units whose third level is not −1. Unit 0 differs from the fallback by having
               // dexterity 10 instead of 5.
               if (a == 0)//villageois
               {
                   shootGraph[a] = 1;
                   STR[a] = 10;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 0;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = 20;
               }
               else if (a == 1)//forgeron
               {
                   shootGraph[a] = 0;
                   STR[a] = 15;
                   DEX[a] = 5;
                   DEF[a] = 14;
                   typeAttack[a, 0] = 0;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = -1;
                   ressource[a] = 2;
               }
               else if (a == 2)//paladin
               {
                   // Unit 2 has the same stats and attacks as unit 1. Only its shooting graph (1
                   // against 0) and resource (1 against 2) differ.
                   shootGraph[a] = 1;
                   STR[a] = 15;
                   DEX[a] = 5;
                   DEF[a] = 14;
                   typeAttack[a, 0] = 0;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = -1;
                   ressource[a] = 1;
               }
               else if (a == 3)//archer
               {
                   shootGraph[a] = 1;
                   STR[a] = 10;
                   DEX[a] = 10;
                   DEF[a] = 14;
                   // Unit 3 is the first unit whose level 0 attack is not 0. It uses 20, then 39.
                   typeAttack[a, 0] = 20;
                   typeAttack[a, 1] = 39;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 4)//slasher
               {
                   shootGraph[a] = 1;
                   STR[a] = 5;
                   DEX[a] = 10;
                   DEF[a] = 19;
                   // Unit 4 stores 0 at level 1 rather than −1, so it keeps two attack levels.
                   typeAttack[a, 0] = 37;
                   typeAttack[a, 1] = 0;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 5)//runner
               {
                   shootGraph[a] = 1;
                   STR[a] = 10;
                   DEX[a] = 5;
                   DEF[a] = 20;
                   typeAttack[a, 0] = 0;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 6)//high paladin
               {
                   // Unit 6 copies unit 2 except for defence 25 and no resource.
                   shootGraph[a] = 1;
                   STR[a] = 15;
                   DEX[a] = 5;
                   DEF[a] = 25;
                   typeAttack[a, 0] = 0;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 16)//champignon
               {
                   // Units 7 to 15 have no branch and take the fallback. Unit 16 is one of five
                   // units (16, 20, 24, 28 and 32) with a single attack level. Four of those five
                   // (16, 20, 24 and 28) have strength 0.
                   STR[a] = 0;
                   DEX[a] = 5;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 5;
                   typeAttack[a, 1] = -1;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 17)//archer squellet
               {
                   // Unit 17 shares its stats (9, 10, 10) and its level 1 attack (10) with unit
                   // 29. It differs by shooting with graph 4 and opening with attack 37 instead of
                   // 5.
                   shootGraph[a] = 4;
                   STR[a] = 9;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 37;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 18)//chauve souris
               {
                   shootGraph[a] = 1;
                   STR[a] = 10;
                   DEX[a] = 20;
                   DEF[a] = 15;
                   typeAttack[a, 0] = 15;
                   typeAttack[a, 1] = 11;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 19)//rat
               {
                   // Unit 19 is the only unit with shooting graph 3.
                   shootGraph[a] = 3;
                   STR[a] = 30;
                   DEX[a] = 5;
                   DEF[a] = 25;
                   typeAttack[a, 0] = 11;
                   typeAttack[a, 1] = 6;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 20)//crocodin
               {
                   STR[a] = 0;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 37;
                   typeAttack[a, 1] = -1;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 21)//grenouille
               {
                   STR[a] = 5;
                   DEX[a] = 5;
                   DEF[a] = 13;
                   // Units 21 and 33 use the same attacks, 6 then 0. Unit 33 has one more point of
                   // strength and twice the dexterity.
                   typeAttack[a, 0] = 6;
                   typeAttack[a, 1] = 0;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 22)//magicien bleu
               {
                   shootGraph[a] = 2;
                   STR[a] = 25;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   // Units 22 and 34 both open with attack 16. Unit 22 follows with 11 and shoots
                   // with graph 2, while unit 34 follows with 1 and keeps graph 1.
                   typeAttack[a, 0] = 16;
                   typeAttack[a, 1] = 11;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 23)//ourste
               {
                   STR[a] = 25;
                   DEX[a] = 5;
                   DEF[a] = 30;
                   typeAttack[a, 0] = 4;
                   typeAttack[a, 1] = 2;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 24)//oeil vampire
               {
                   STR[a] = 0;
                   DEX[a] = 8;
                   DEF[a] = 14;
                   typeAttack[a, 0] = 3;
                   typeAttack[a, 1] = -1;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 25)//squellet
               {
                   STR[a] = 3;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 38;
                   typeAttack[a, 1] = 5;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 26)//magicien noir
               {
                   shootGraph[a] = 4;
                   STR[a] = 15;
                   DEX[a] = 15;
                   DEF[a] = 15;
                   typeAttack[a, 0] = 12;
                   typeAttack[a, 1] = 11;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 27)//tireur fou de son art
               {
                   // Units 27 and 35 both shoot with graph 0. Unit 27 has strength 35 and attacks
                   // 11 then 2. Unit 35 has strength 30, dexterity 10, and attacks 15 then 1.
                   shootGraph[a] = 0;
                   STR[a] = 35;
                   DEX[a] = 5;
                   DEF[a] = 20;
                   typeAttack[a, 0] = 11;
                   typeAttack[a, 1] = 2;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 28)//baniba
               {
                   STR[a] = 0;
                   DEX[a] = 5;
                   DEF[a] = 15;
                   typeAttack[a, 0] = 4;
                   typeAttack[a, 1] = -1;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 29)//mage squellet rouge
               {
                   shootGraph[a] = 1;
                   STR[a] = 9;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 5;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 30)//duth
               {
                   STR[a] = 10;
                   DEX[a] = 5;
                   DEF[a] = 30;
                   typeAttack[a, 0] = 20;
                   typeAttack[a, 1] = 11;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 31)//balistik
               {
                   shootGraph[a] = 2;
                   // Unit 31 has the highest strength in the table, 40.
                   STR[a] = 40;
                   DEX[a] = 10;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 39;
                   typeAttack[a, 1] = 12;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 32)//squamre
               {
                   STR[a] = 5;
                   DEX[a] = 5;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 38;
                   typeAttack[a, 1] = -1;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 33)//marsouin
               {
                   STR[a] = 6;
                   DEX[a] = 10;
                   DEF[a] = 13;
                   typeAttack[a, 0] = 6;
                   typeAttack[a, 1] = 0;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 34)//magicien rouge
               {
                   shootGraph[a] = 1;
                   STR[a] = 20;
                   DEX[a] = 10;
                   DEF[a] = 15;
                   typeAttack[a, 0] = 16;
                   typeAttack[a, 1] = 1;
                   typeAttack[a, 2] = -1;
               }
               else if (a == 35)//tireur calme
               {
                   shootGraph[a] = 0;
                   STR[a] = 30;
                   DEX[a] = 10;
                   DEF[a] = 20;
                   typeAttack[a, 0] = 15;
                   typeAttack[a, 1] = 1;
                   typeAttack[a, 2] = -1;
               }
               else
               {
                   // This fallback covers every number without its own branch, which with typeNb
                   // at 36 means units 7 to 15.
                   STR[a] = 10;
                   DEX[a] = 5;
                   DEF[a] = 10;
                   typeAttack[a, 0] = 0;
                   typeAttack[a, 1] = 10;
                   typeAttack[a, 2] = 20;
               }
           }
       }
       /// <summary>
       /// strength of the unit.
       /// </summary>
       /// <param name="num">number of the unit</param>
       /// <returns>strength</returns>
       internal float getSTR(int num)
       {
           // The int is widened to float on return. A number outside 0 to 35 throws
           // IndexOutOfRangeException, and the same holds for the other getters.
           return STR[num];
       }
       /// <summary>
       /// Dexterity of the unit.
       /// </summary>
       /// <param name="num">number of the unit</param>
       /// <returns>dexterity</returns>
       internal float getDEX(int num)
       {
           return DEX[num];
       }
       /// <summary>
       /// Defence of the unit.
       /// </summary>
       /// <param name="num">number of the unit</param>
       /// <returns>defence</returns>
       internal float getDEF(int num)
       {
           return DEF[num];
       }
       /// <summary>
       /// Weapon of the unit
       /// </summary>
       /// <param name="num">number of the unit</param>
       /// <param name="but">the level(0-2)</param>
       /// <returns>the matching weapon for this unit</returns>
       internal int getTypeAtt(int num, int but) 
       {
           // A level outside 0 to 2 also throws, just as an out-of-range unit number does.
           return typeAttack[num, but];
       }
       /// <summary>
       /// Return the shooting graph of the unit.
       /// </summary>
       /// <param name="num">number of the unit</param>
       /// <returns>the shooting graph</returns>
       internal int getShootGraph(int num)
       {
           // Graph 0 is used only by units 1, 27 and 35.
           return shootGraph[num];
       }
       /// <summary>
       /// Return the ressource type the unit ressource which team can crew.
       /// </summary>
       /// <param name="num">the number of the unit</param>
       /// <returns></returns>
       internal int getRessource(int num) 
       {
           // This returns −1 for every unit except 1 and 2, which give 2 and 1.
           return ressource[num];
       }
    }
}
