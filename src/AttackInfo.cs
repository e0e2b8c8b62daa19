/*
 * Informations sur les attaques. Temporaire.
 */
namespace Diplomatie
{
    /// <summary>
    /// Holds a fixed table of 40 attack entries as four parallel arrays indexed by attack number.
    /// The constructor fills the table once, and after that it is only read through the getters.
    /// Each entry is a ranged flag, an attack count, a special code and a fatigue cost, and the
    /// same index must be used across all four arrays. Entries come in four blocks of ten, and
    /// setInfo doubles the fatigue of the first three blocks after writing them.
    /// </summary>
    class AttackInfo
    {
        private bool[] distance;
        private int[] attackNb;
        private int[] special;
        private int[] fatigue;
        /// <summary>
        /// Sizes all four arrays; setInfo writes indices 0 through 39, so every slot is set.
        /// </summary>
        private int infoNb = 40;

        /*
         * Constructeur.
         */
        public AttackInfo()
        {
            // The arrays must be allocated before setInfo runs, because it writes into them by
            // index.
            distance = new bool[infoNb];
            attackNb = new int[infoNb];
            special = new int[infoNb];
            fatigue = new int[infoNb];
            setInfo();
        }


        /*
         * Loading dynamique.
         */
        private void setInfo()
        {
            // 0 - 9 : Mêlée.
            distance[0] = false;
            // Within this block, the first three entries share special -1 and differ only in
            // attack count and fatigue (1/15, 3/45, 8/120). The remaining seven use count 1 with
            // special codes 0, 1, 2, 4, 5, 6 and 7.
            attackNb[0] = 1;
            special[0] = -1;
            fatigue[0] = 15;
            distance[1] = false;
            attackNb[1] = 3;
            special[1] = -1;
            fatigue[1] = 45;
            distance[2] = false;
            attackNb[2] = 8;
            special[2] = -1;
            fatigue[2] = 120;
            distance[3] = false;
            attackNb[3] = 1;
            special[3] = 0;
            fatigue[3] = 30;
            distance[4] = false;
            attackNb[4] = 1;
            special[4] = 1;
            fatigue[4] = 30;
            distance[5] = false;
            attackNb[5] = 1;
            special[5] = 2;
            fatigue[5] = 30;
            distance[6] = false;
            attackNb[6] = 1;
            special[6] = 4;
            fatigue[6] = 30;
            distance[7] = false;
            attackNb[7] = 1;
            special[7] = 5;
            fatigue[7] = 30;
            distance[8] = false;
            attackNb[8] = 1;
            special[8] = 6;
            fatigue[8] = 30;
            distance[9] = false;
            attackNb[9] = 1;
            special[9] = 7;
            fatigue[9] = 30;

            // 10 - 19 : Distance.
            distance[10] = true;
            // Same layout and values as indices 0 to 9, except that the ranged flag is set.
            attackNb[10] = 1;
            special[10] = -1;
            fatigue[10] = 15;
            distance[11] = true;
            attackNb[11] = 3;
            special[11] = -1;
            fatigue[11] = 45;
            distance[12] = true;
            attackNb[12] = 8;
            special[12] = -1;
            fatigue[12] = 120;
            distance[13] = true;
            attackNb[13] = 1;
            special[13] = 0;
            fatigue[13] = 30;
            distance[14] = true;
            attackNb[14] = 1;
            special[14] = 1;
            fatigue[14] = 30;
            distance[15] = true;
            attackNb[15] = 1;
            special[15] = 2;
            fatigue[15] = 30;
            distance[16] = true;
            attackNb[16] = 1;
            special[16] = 4;
            fatigue[16] = 30;
            distance[17] = true;
            attackNb[17] = 1;
            special[17] = 5;
            fatigue[17] = 30;
            distance[18] = true;
            attackNb[18] = 1;
            special[18] = 6;
            fatigue[18] = 30;
            distance[19] = true;
            attackNb[19] = 1;
            special[19] = 7;
            fatigue[19] = 30;

            // 20 - 29 : Spirituelle.
            distance[20] = false;
            // Here the first three entries use special 9 rather than -1, and the last seven use an
            // attack count of -1 with fatigue 15.
            attackNb[20] = 1;
            special[20] = 9;
            fatigue[20] = 15;
            distance[21] = false;
            attackNb[21] = 3;
            special[21] = 9;
            fatigue[21] = 45;
            distance[22] = false;
            attackNb[22] = 8;
            special[22] = 9;
            fatigue[22] = 120;
            distance[23] = false;
            attackNb[23] = -1;
            special[23] = 0;
            fatigue[23] = 15;
            distance[24] = false;
            attackNb[24] = -1;
            special[24] = 1;
            fatigue[24] = 15;
            distance[25] = false;
            attackNb[25] = -1;
            special[25] = 2;
            fatigue[25] = 15;
            distance[26] = false;
            attackNb[26] = -1;
            special[26] = 4;
            fatigue[26] = 15;
            distance[27] = false;
            attackNb[27] = -1;
            special[27] = 5;
            fatigue[27] = 15;
            distance[28] = false;
            attackNb[28] = -1;
            special[28] = 6;
            fatigue[28] = 15;
            distance[29] = false;
            attackNb[29] = -1;
            special[29] = 7;
            fatigue[29] = 15;

            // 30 - 39 : Monstre
            distance[30] = false;
            // Counts run one higher than in the other blocks (2, 4, 9), and the last seven use
            // count -2 with fatigue 200. These fatigue values stay as written because the doubling
            // loop stops before index 30.
            attackNb[30] = 2;
            special[30] = -1;
            fatigue[30] = 30;
            distance[31] = false;
            attackNb[31] = 4;
            special[31] = -1;
            fatigue[31] = 60;
            distance[32] = false;
            attackNb[32] = 9;
            special[32] = -1;
            fatigue[32] = 135;
            distance[33] = false;
            attackNb[33] = -2;
            special[33] = 0;
            fatigue[33] = 200;
            distance[34] = false;
            attackNb[34] = -2;
            special[34] = 1;
            fatigue[34] = 200;
            distance[35] = false;
            attackNb[35] = -2;
            special[35] = 2;
            fatigue[35] = 200;
            distance[36] = false;
            attackNb[36] = -2;
            special[36] = 4;
            fatigue[36] = 200;
            distance[37] = false;
            attackNb[37] = -2;
            special[37] = 5;
            fatigue[37] = 200;
            distance[38] = false;
            attackNb[38] = -2;
            special[38] = 6;
            fatigue[38] = 200;
            distance[39] = false;
            attackNb[39] = -2;
            special[39] = 7;
            fatigue[39] = 200;

            // Runs after all entries are written and covers indices 0 to 29 only. For example,
            // index 2 ends with fatigue 240 and index 23 with 30, while index 33 stays at 200.
            for (int i = 0; i < 30; i++)
                fatigue[i] = 2 * fatigue[i];
        }


        /*
         * Retourne la distance à partir de l'index de l'attaque.
         */
        public bool getDistance(int num)
        {
            // None of the getters checks the index; a value outside 0 to 39 throws
            // IndexOutOfRangeException.
            return distance[num];
        }


        /*
         * Retourne le nombre d'attaque(s) à partir de l'index de l'attaque.
         */
        public int getAttackNb(int num)
        {
            return attackNb[num];
        }


        /*
         * Retourne le special de l'attaque à partir de l'index de l'attaque.
         */
        public int getSpecial(int num)
        {
            return special[num];
        }

        internal int getFatigue(int num)
        {
            // Returns the cost after doubling, since setInfo has already run in the constructor.
            return fatigue[num];
        }
    }
}
