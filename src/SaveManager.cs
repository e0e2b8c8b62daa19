/*
 * Keeps volume settings, medal flags and, when asked, a whole running game in a storage container
 * as an XML-serialized SaveInfo, doing all disk work on background threads. charger and sauver
 * store the full flag and start a worker thread. On load, the file is read into SI and loadData
 * copies settings and medals out; if the load is full and the file is marked bigSave, loadGame
 * also rebuilds the map, towns, heroes and monsters. On save, saveData fills SI from the live game
 * before it is written. Callers set device first and poll isLoading and isSaving for progress.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace Diplomatie
{
    class SaveManager
    {
        private Game1 G;
        private Data D;
        private SaveInfo SI;
        /// <summary>
        /// Must be set and connected before any load or save. Without it the load thread only
        /// clears loading, and the save thread writes nothing.
        /// </summary>
        public StorageDevice device;
        public bool search = false;
        /// <summary>
        /// Mirrors SI.bigSave. It becomes true once a full game has been saved or read back from a
        /// file that holds one.
        /// </summary>
        public bool bigSave = false;
        /// <summary>
        /// Five flags per medal kind; getMedal maps type 0 to 3 onto these arrays in declaration
        /// order.
        /// </summary>
        public bool[] under, legend, best, victory;
        /// <summary>
        /// Written by the worker threads and polled by callers through isSaving and isLoading.
        /// </summary>
        private bool saving, loading = false;
        /// <summary>
        /// Stored by charger and sauver before the thread starts, then read inside that thread to
        /// decide whether game state is included.
        /// </summary>
        private bool full;
        /// <summary>
        /// Limits the automatic reload in chargerThread's catch to one attempt per run of failures.
        /// </summary>
        private bool retried;
        /// <summary>
        /// Both volumes stay at 5 until a load copies in the saved values.
        /// </summary>
        private int music = 5;
        private int sound = 5;

        public SaveManager(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            if (!G.PC)
                G.Components.Add(new GamerServicesComponent(G));
            under = new bool[5];
            legend = new bool[5];
            best = new bool[5];
            victory = new bool[5];
            SI = new SaveInfo();
        }

        /// <summary>
        /// Blocks the calling thread on the wait handle until the container opens, which is why it
        /// is only called from the worker threads here.
        /// </summary>
        private static StorageContainer OpenContainer(
                   StorageDevice storageDevice ,string saveGameName)
        {
           IAsyncResult result = storageDevice.BeginOpenContainer(
          saveGameName, null, null);

            // Wait for the WaitHandle to become signaled.  
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = storageDevice.EndOpenContainer(result);

           // Close the wait handle.  
            result.AsyncWaitHandle.Close();

            return container;
        }

        internal void charger(bool full)
        {
             // Raised before the thread starts, so isLoading already reports true when charger
             // returns.
             loading = true;
            this.full = full;
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(chargerThread));
            thread.Start();
           
        }

        private void chargerThread()
        {
            try
            {
                if (device != null && device.IsConnected)
                {
                    string saveName = G.gameName;
                    // The game name serves as the container name and, with ".sav" added, as the
                    // file name; the save thread uses the same pair.
                    StorageContainer container = OpenContainer(device, G.gameName);
                    using (container)
                    using (Stream stream = container.OpenFile(saveName + ".sav", FileMode.Open))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SaveInfo));
                        // SI is replaced wholesale, so every array loadData and loadGame read
                        // comes from the file.
                        SI = (SaveInfo)serializer.Deserialize(stream);
                        loadData();
                    }

                }
                else
                    loading = false;

            }
            catch
            {
                loading = false;
                Console.Write("can't load\n");
                // When the load throws, a full load with a known map save is started again once,
                // but only while the menu is still showing. Otherwise the background music is
                // started here, since loadData never reached its own call.
                if (bigSave && full)
                {
                    if (G.inMenu && !retried)
                    {
                        // Set before the recursive charger call, so a second failure takes the
                        // else branch and clears it, allowing a retry again later.
                        retried = true;
                        charger(full);
                    }
                    else
                        retried = false;
                }
                else
                {
                    D.getSoundManager().setMusic(D.backGround);
                }
            }
        }

        internal void sauver(bool full)
        {
            this.full = full;
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(sauverThread));
            thread.Start();

        }
        private void sauverThread()
        {
            // Raised inside the thread rather than in sauver, and lowered at the end whether or
            // not writing succeeded.
            saving = true;
            try
            {
                string saveName = G.gameName;

                if (device != null && device.IsConnected)
                {
                    // Runs before the container is opened, so SI is complete before anything is
                    // written.
                    saveData();
                    StorageContainer container = OpenContainer(device, G.gameName);
                    //save container
                    using (container)
                    using (Stream stream = container.OpenFile(saveName + ".sav", FileMode.Create))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SaveInfo));
                        try
                        {
                            serializer.Serialize(stream, SI);
                        }
                        catch
                        {
                            Console.Write("can't save\n");
                        }
                    }

                }
            }
            catch
            {
                Console.Write("can't save\n");
            }
            // Always reached, because both catch blocks swallow their exceptions.
            saving = false;
        }

        private void saveData()
        {
            bool gameFound = false;
            // A game is found if any of the four slots is on menu page 10 and is playing.
            for (int n = 0; n < 4; n++)
            {
                if (G.getMenu().getPage(n) == 10 && D.isPlaying(n))
                {
                    gameFound = true;
                }
            }
            // Map and hero state go into SI only for a full save of a running game; settings and
            // medals are copied every time.
            if (gameFound && full)
            {
                saveGame();
            }
            SI.music = music;
            SI.sound = sound;
            for (int n = 0; n < 5; n++)
            {
                SI.under[n] = under[n];
                SI.legend[n] = legend[n];
                SI.best[n] = best[n];
                SI.victory[n] = victory[n];
            }
        }

        private void saveGame()
        {
            SI.bigSave = true;
            bigSave = true;
            int[] bonus = new int[16];
            // Called with the map size before any per-cell array is written.
            SI.reset(G.mapSize);
            SI.mapSize = G.mapSize;
            SI.world = D.getWorld();
            // Cells are stored row-major at x + y * width; with width 40, cell (3,2) lands at
            // index 83.
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    Point pos = new Point(x, y);

                    if (D.getMap().getPerso(pos) != -1)
                    {
                        int numPerso = D.getMap().getPerso(pos);
                        int type = D.getPerso().getType(numPerso);
                        // Types above 15 are kept as monsters and everything else is stored as -1.
                        // Hero types 1 to 15 add 10 food to their town, so two heroes of town 4
                        // give bonus[4] = 20, which is added at the food line below.
                        if (type > 15)
                        {
                            SI.monster[x + y * G.mapSize.X] = type;
                        }
                        else
                        {
                            SI.monster[x + y * G.mapSize.X] = -1;
                            if (type > 0)//hero
                            {
                                int town = D.getPerso().getTown(numPerso);
                                bonus[town] += 10;
                            }
                        }
                    }
                    else
                        SI.monster[x + y * G.mapSize.X] = -1;
                    
                   
                }
            }
        
            // way counts towns, towers and pasili in x-outer, y-inner scan order. loadGame scans
            // in the same order, so SI.camp[way] is read back for the same place.
            int way = 0;
            for (int x = 0; x < G.mapSize.X; x++)
            {
                for (int y = 0; y < G.mapSize.Y; y++)
                {
                    Point pos = new Point(x, y);
                    SI.ground[x + y * G.mapSize.X] =D.getMap().getGround(pos);
                    SI.deco[x + y * G.mapSize.X] = D.getMap().getDeco(pos);
                    if (SI.deco[x + y * G.mapSize.X] == 14 || SI.deco[x + y * G.mapSize.X] == 38)//town or tower
                    {
                        
                        int nbTown = D.getMap().getTown(pos);
                        SI.food[way] = D.getTown().getRessource(nbTown, 1) +bonus[nbTown];
                        SI.wood[way] = D.getTown().getRessource(nbTown, 0);
                        SI.camp[way] = D.getTown().getCamp(nbTown);
                        if (SI.deco[x + y * G.mapSize.X] == 38)//tower
                            SI.camp[way] = -2;
                        way++;
                    }
                    if (SI.deco[x + y * G.mapSize.X] == 16)//pasili
                    {
                        // Pasili take a way slot but write no food, wood or camp.
                        way++;
                    }
                    // Town cells and cells whose deco % 8 exceeds 2 store 10 plus the index of the
                    // latest counted place; all others store their quantity. After the first town,
                    // way is 1, so other is 10, and loadGame turns that back into setTown(pos, 0).
                    if (D.getMap().getTown(pos) != -1 || SI.deco[x + y * G.mapSize.X] % 8 > 2)
                        SI.other[x + y * G.mapSize.X] = 10 + way - 1;
                    else
                        SI.other[x + y * G.mapSize.X] = D.getMap().getQuantity(pos);
                }
            }
            // Unused slots up to 16 are zeroed so no stale values survive from an earlier save.
            for (int n = way; n < 16; n++)
            {
                SI.food[n] = 0;
                SI.wood[n] = 0;
            }
            setTexte();
            // Each stat, and team, ends up as the maximum over the playing slots; STR values 3 and
            // 5 give SI.STR = 5.
            SI.STR = 0;
            SI.DEF = 0;
            SI.DEX = 0;
            SI.team = 0;
            for (int n = 0; n < 4; n++)
            {
                if (D.isPlaying(n))
                {
                    if (D.getPerso().getSTR(n) > SI.STR)
                        SI.STR = D.getPerso().getSTR(n);
                    if (D.getPerso().getDEF(n) > SI.DEF)
                        SI.DEF = D.getPerso().getDEF(n);
                    if (D.getPerso().getDEX(n) > SI.DEX)
                        SI.DEX = D.getPerso().getDEX(n);
                    if (D.getPerso().getCamp(n) > SI.team)
                        SI.team = D.getPerso().getCamp(n);
                }
            }
        }

        private void loadData()
        {
            music = SI.music;
            sound = SI.sound;
            D.getSoundManager().setMusicVolume(music);
            D.getSoundManager().setSoundVolume(sound);

            //badge
            for (int n = 0; n < 5; n++)
            {
                under[n] = SI.under[n];
                legend[n] = SI.legend[n];
                best[n] = SI.best[n];
                victory[n] = SI.victory[n];

            }
            
            bigSave = SI.bigSave;
            // A file without a full game, or a settings-only load, restores just volumes and
            // medals.
            if (full && SI.bigSave)
            {
                loadGame();
            }
            loading = false;
            // Music starts here on success; the catch in chargerThread starts it when loading
            // fails first.
            D.getSoundManager().setMusic(D.backGround);
        }

        private void loadGame()
        {
            int way = 0;
            D.minimapDone = false;
            // A saved width of zero skips the whole restore, leaving the current game untouched.
            if (SI.mapSize.X != 0)
            {
                G.mapSize = SI.mapSize;
                // The saved world point feeds setWorld slots 0 and 1 before D.reset.
                D.setWorld( 0 , SI.world.X);
                D.setWorld(1 ,SI.world.Y);
                D.reset();

                for (int x = 0; x < G.mapSize.X; x++)
                {
                    for (int y = 0; y < G.mapSize.Y; y++)
                    {
                        Point pos = new Point(x, y);
                        D.getMap().setGround( pos ,SI.ground[x + y * G.mapSize.X]);
                        D.getMap().setDeco(pos ,SI.deco[x + y * G.mapSize.X]);
                        // Values 0 to 9 are quantities; anything else is read as a town index plus
                        // 10, so 12 restores town 2.
                        if (         SI.other[x + y * G.mapSize.X] > -1 &&SI.other[x + y * G.mapSize.X] < 10 )
                           D.getMap().setQuantity(pos, SI.other[x + y * G.mapSize.X]);
                        else
                            D.getMap().setTown(pos, SI.other[x + y * G.mapSize.X] - 10);
                        if (SI.deco[x + y * G.mapSize.X] == 14 || SI.deco[x + y * G.mapSize.X] == 38)//town or tower
                        {
                            // Towns and towers are re-added in saveGame's scan order, so way
                            // indexes the camp saved for the same place.
                            D.getTown().addTown( pos,SI.camp[way]);
                            way++;
                        }
                        if (SI.deco[x + y * G.mapSize.X] == 16)//pasili
                        {
                            // Pasili are re-added as towns whose camp is 8 plus the X of their
                            // saved ground value.
                            D.getTown().addTown(pos, 8 + SI.ground[x + y * G.mapSize.X].X);
                            way++;
                        }

                        
                    }
                }
                // All 16 town slots get food and wood, then their buildings are rebuilt from the
                // deco around their position.
                for (int n = 0; n < 16; n++)
                {
                    D.getTown().giveRessource(n, 1,SI.food[n] );
                    D.getTown().giveRessource(n, 0,SI.wood[n] );
                    loadBuildings(D.getTown().getPos(n), n);
                }

                for (int n = 0; n < 4; n++)
                {
                    // Each of the four slots gets a hero with the saved team. Playing slots
                    // receive the shared maximum stats, and the others are sent to menu page 2.
                    D.addHero( n,SI.team );
                    if (D.isPlaying(n))
                    {
                        D.getPerso().setDEF(n,SI.DEF);
                        D.getPerso().setDEX(n,SI.DEX );
                        D.getPerso().setSTR(n,SI.STR );
                    }
                    else
                        G.getMenu().setPage(n,   2);
                }

                for (int x = 0; x < G.mapSize.X; x++)
                {
                    for (int y = 0; y< G.mapSize.Y; y++)
                    {
                        Point pos = new Point(x, y);
                        int type = SI.monster[x + y * G.mapSize.X];
                        // Monsters are placed only on cells with no character already, so the
                        // heroes added above keep their spots.
                        if (type > 15 && D.getMap().getPerso(pos) == -1)
                            D.addPerso(type, type, pos, -1);
                        
                    }
                }
                // After a restore the game leaves the menu unpaused, and the viewport and shadow
                // are rebuilt for the new map size.
                G.pause = false;
                G.inMenu = false;
                G.setViewPortSize();
                D.getMap().setShadow();
                
                getTexte();
            }
        }

        private void getTexte()
        {
            // Copies 68 event flags, then per-player kill and gather counts. killM is a flattened
            // 4×4 table at n * 4 + m, so player 2, beast 1 sits at index 9.
            for (int n = 0; n < 68; n++)
                D.getTexte().setEventDone(n, SI.eventDone[n]);
            for (int n = 0; n < 4; n++)
            {
                D.getTexte().setKill(n,SI.killP[n] );
                D.getTexte().setGathered(n, SI.gatherP[n]);
                for (int m = 0; m < 4; m++)
                    D.getTexte().setKilledBeast(n, m, SI.killM[n * 4 + m]);
            }
        }

        private void setTexte()
        {
            // Mirror of getTexte that uses the same indexing, so a save followed by a load returns
            // the same counters.
            for (int n = 0; n < 4; n++)
            {
                SI.killP[n]= D.getTexte().getKill(n);
                SI.gatherP[n] = D.getTexte().getGathered(n);
                for (int m = 0; m < 4; m++)
                    SI.killM[n * 4 + m] = D.getTexte().getKilledBeast(n, m);
            }
            for (int n = 0; n < 68; n++)
                SI.eventDone[n] = D.getTexte().isEventDone(n);
        }

        private void loadBuildings(Point pos, int townNum)
        {
            // Scans a 21×21 square centred on the town, and inBorder skips cells off the map.
            for (int y = pos.Y - 10; y <= pos.Y + 10; y++)
            {
                for (int x = pos.X - 10; x <= pos.X + 10; x++)
                {
                    Point pos2 = new Point(x, y);
                    if (D.getMap().inBorder(pos2))
                    {
                        int deco = D.getMap().getDeco(pos2);
                        // A deco 7 cell counts as a farm only when its upper-left diagonal
                        // neighbour is also deco 7, and x and y are both above 0.
                        if (D.getMap().getDeco(pos2) == 7 && x > 0 && y > 0 && D.getMap().getDeco(new Point(pos2.X - 1, pos2.Y - 1)) == 7)
                            D.getTown().addFarm(townNum, pos2);
                        if (D.getMap().getDeco(pos2) == 12)
                            D.getTown().addHouse(townNum, pos2);
                        if (D.getMap().getDeco(pos2) == 28)
                            D.getTown().addMarket(townNum, pos2);
                        if (D.getMap().getDeco(pos2) == 44)
                            D.getTown().addBarrack(townNum, pos2);
                        // Any one of these deco values calls addMaxedTown for the town, so it can
                        // be called several times for the same town.
                        if (deco == 32 || deco == 33 || deco == 34 || deco == 40
                            || deco == 41 || deco == 42 || deco == 48 || deco == 49 || deco == 50)
                            D.getTexte().addMaxedTown(townNum);
                    }
                }
            }
        }
        internal int getSound()
        {
            return sound;
        }
        internal int getMusic()
        {
            return music;
        }
        internal void setMusic( int val)
        {
            music = val;
        }
        internal void setSound( int val)
        {
            sound = val;
        }

        /// <summary>
        /// num must be 0 to 4 to stay inside the arrays; a type outside 0 to 3 returns false.
        /// </summary>
        internal bool getMedal(int type, int num)
        {
            if (type == 0)
                return under[num];
            if (type == 1)
                return legend[num];
            if (type == 2)
                return best[num];
            if (type == 3)
                return victory[num];
            return false;
        }

        /// <summary>
        /// Only the first time a flag is set does it raise dialogue 11; setting it again does
        /// nothing.
        /// </summary>
        internal void setMedal(int type, int num)
        {
            if (type == 0 && !under[num])
            {
                under[num] = true;
                D.getTexte().setDialogue(11);
            }
            if (type == 1 && !legend[num])
            {
                legend[num] = true;
                D.getTexte().setDialogue(11);
            }
            if (type == 2 && !best[num])
            {
                best[num] = true;
                D.getTexte().setDialogue(11);
            }
            if (type == 3 && !victory[num])
            {
                victory[num] = true;
                D.getTexte().setDialogue(11);
            }
        }

        /// <summary>
        /// These getters read SI, so they reflect the last SaveInfo that was loaded or filled for a
        /// save.
        /// </summary>
        internal Point getMapSize()
        {
            return SI.mapSize;
        }

        internal int getCamp()
        {
            return SI.team;
        }

        internal int getSTR()
        {
            return SI.STR;
        }
        internal int getDEX()
        {
            return SI.DEX;
        }
        internal int getDEF()
        {
            return SI.DEF;
        }

        internal bool isLoading()
        {
            return loading;
        }

        internal bool isSaving()
        {
            return saving;
        }
        /// <summary>
        /// Reports bigSave, which tells whether the last file read or written held a full game.
        /// </summary>
        internal bool isFullLoad()
        {
            return bigSave;
        }
    }
}
