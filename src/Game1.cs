using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Diplomatie
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Variables

        // Constantes globals.
        public String gameName = "Pioneerz";
        /// <summary>
        /// Update step length in milliseconds; at 16 ms the logic ticks at about 60 per second.
        /// </summary>
        int timer = 16;
        public float viewportScale = 1.0f;
        public bool splitScreen = true;
        public bool generateMap = true;
        public bool inMenu = true;
        public float masterScale = 2;
        /// <summary>
        /// Starts true; on console it is refreshed from Guide.IsTrialMode on every Update.
        /// </summary>
        public bool trial = true;

        // Variables générales.
        SpriteBatch batch;
        Data D;
        DataDraw DDraw;
        GameControl GControl;
        SaveManager SM;
        Menu M;
        float elapsedTime;
        public int slow;
        public float secondes;
        Viewport menuViewport;
        Viewport[] viewport;
        public bool pause;
        public bool endGame;
        public bool victory;
        public bool market;
        public bool buying;
        public bool inGuide;
        public Vector2 decalage;
        public int playerNb;
        public Point mapSize;
        public Point caseSize;
        public bool started;
        public bool PC;

        #endregion


        /// <summary>
        /// Constructeur.
        /// </summary>
        public Game1()
        {
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            // Set in the constructor, before LoadContent reads GraphicsDevice.Viewport into
            // menuViewport, so the menus use 800x600.
            graphics.ApplyChanges();
            Content.RootDirectory = "Content";
            viewport = new Viewport[4];
            this.Window.Title = gameName;
#if WINDOWS
            // The desktop build plays with the keyboard (GameControl.checkKeyPress).
            PC = true;
#endif
        }


        /// <summary>
        /// Initialise les paramètres de base délivrés de LoadContent.
        /// </summary>
        internal void FirstInit()
        {
            mapSize = new Point(100,100);
            caseSize = new Point(32,32);
            // Data has to exist before the other managers, because each of them is given it.
            D = new Data(this);
            DDraw = new DataDraw(this, D);
            GControl = new GameControl(this, D);
            M = new Menu(this, D);
            SM = new SaveManager(this, D);
        }


        /// <summary>
        /// Initialisation.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Réalise toutes les initialisations avancés impliquant d'autre classe (loading etc...).
        /// </summary>
        protected override void LoadContent()
        {
            // Load textures.
            batch = new SpriteBatch(GraphicsDevice);
            // The full-screen viewport is saved so split viewports can be worked out from it again
            // later.
            menuViewport = GraphicsDevice.Viewport;
            setViewPortSize();
            DDraw.Load(Content);
            D.load(Content);
        }


        /*
         * Permet de configurer les bonnes dimentions des viewports.
         */
        public void setViewPortSize()
        {
            // Any count other than one, zero included, uses four quarter-screen viewports.
            // Quarters 1 and 3 sit on the right half and 2 and 3 on the bottom half; viewport 0
            // keeps the X and Y it had.
            if (playerNb != 1)
            {
                for (int i = 0; i < 4; i++)
                {
                    viewport[i].Width = menuViewport.Width / 2;
                    viewport[i].Height = menuViewport.Height / 2;
                }
                viewport[1].X = menuViewport.Width / 2;
                viewport[2].Y = menuViewport.Height / 2;
                viewport[3].X = menuViewport.Width / 2;
                viewport[3].Y = menuViewport.Height / 2;
                viewportScale = 0.5f;
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    viewport[i].Width = menuViewport.Width;
                    viewport[i].Height = menuViewport.Height;
                    viewport[i].X = 0;
                    viewport[i].Y = 0;
                }
                viewportScale = 1;
            }
            // Menus always draw at full scale, whatever the split.
            if (inMenu)
                viewportScale = 1;
        }


        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Gère les update de haut niveau.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (!PC)
            {
                trial = Guide.IsTrialMode;
                // While the system guide is open, a match in progress is paused and the music is
                // held; it starts again once the guide is closed.
                if (Guide.IsVisible == true)
                {
                    inGuide = true;
                    if (!inMenu)
                        setPause();
                    D.getSoundManager().pauseMusic();
                }
                else if (inGuide)
                {
                    inGuide = false;
                    D.getSoundManager().resumeMusic();
                }
            }

            // Milliseconds pile up until a step is due, then reset to zero, so any time over the
            // step length is dropped.
            elapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            if (elapsedTime >= timer)
            {
                secondes += elapsedTime/1000;
                elapsedTime = 0;
                GControl.checkButton();
                slow++;

                // In trial mode, after 445 seconds of play outside the menus the game pauses and
                // shows the buy screen.
                if (trial && secondes >= 445 && !buying && !inMenu)
                {
                    setPause();
                    buying = true;
                }

                // Once the game is bought, the buy screen is closed. The viewports are rebuilt
                // because Draw forced them to one player while buying.
                if (!trial && buying)
                {
                    buying = false;
                    setViewPortSize();
                }

                if (!buying)
                {
                    // The game world and animations stop while a dialogue is queued; only the
                    // window manager keeps updating.
                    if (D.noDialogue())
                    {
                        if (!inMenu && !pause)
                            D.update();

                        if (slow % 12 == 0)
                        {
                            D.pasWater++;
                            D.pasWater = D.pasWater % 4;
                        }

                        // Update des elements "actifs". (30fps)
                        if (slow % 10 == 0)
                        {
                            D.pas++;
                            D.pas = D.pas % 4;

                            if (slow % 50 == 0)
                            {
                                // slow goes back to 0 each time it reaches 50. That keeps the 10
                                // and 50 checks in line, but it breaks the 12-tick water cycle at
                                // the wrap.
                                slow %= 50;

                                // Update des elements spéciaux "passifs". (5 = 6fps)
                                if (!inMenu && !pause && secondes > 4)
                                    D.updateLow();
                            }

                        }
                    }
                    D.getWindowManager().update();
                }
            }

            base.Update(gameTime);
        }


        /*
         * Met le jeu en pause lorsque le joueur tente de sortir.
         */
        public void setPause()
        {
            pause = true;
            inMenu = true;
            // Every playing player's menu goes to page 10.
            for (int i = 0; i < 4; i++)
                if (D.isPlaying(i))
                    M.setPage(i, 10);
        }



        /// <summary>
        /// Draw dispatcher : décide de l'endroit où afficher les element à l'écran.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            if (buying)
            {
                // Viewport compact.
                int buf = playerNb;
                playerNb = 1;
                setViewPortSize();
                GraphicsDevice.Viewport = menuViewport;

                DDraw.drawBuyScreen(batch);

                playerNb = buf;
            }

            // Draw l'inMenus.
            else if (inMenu)
            {
                // Logo.
                if (!started)
                {
                    GraphicsDevice.Viewport = menuViewport;
                    DDraw.DrawLogo(batch,0);
                }

                else
                {
                    // Draw le pause.
                    if (splitScreen && playerNb > 1 && pause)
                        drawMenuSplitScreen(batch);

                    // Draw le choix du perso, le menu principal ou le joueur est seul.
                    else
                        drawMenuSingle(batch);
                }
            }

            // Draw normal pendant la partie.
            else if (splitScreen && playerNb > 1)
                drawSplitScreen(batch);

            else
                drawSingleScreen(batch);

            batch.End();
            base.Draw(gameTime);
        }


        /*
         * Gère le rendu du menu si l'utilisateur n'est que un.
         */
        private void drawMenuSingle(SpriteBatch batch)
        {
            for (int numP = 0; numP < 4; numP++)
                if (D.isPlaying(numP))
                {
                    GraphicsDevice.Viewport = menuViewport;
                    DDraw.DrawMenu(batch, numP);
                }
        }


        /*
         * Gère le rendu du jeu si l'utilisateur n'est que un.
         */
        private void drawSingleScreen(SpriteBatch batch)
        {
            for (int numP = 0; numP < 4; numP++)
                if (D.isPlaying(numP))
                {
                    GraphicsDevice.Viewport = viewport[numP];
                    DDraw.Draw(batch, numP);

                    // The minimap is built lazily on the first drawn frame, which needs the
                    // graphics device.
                    if (!D.minimapDone)
                        DDraw.generateMiniMap();
                    if (!pause && D.getMiniMap())
                        DDraw.drawMiniMap(batch,-1);
                }
        }


        /*
         * Gère le rendu du menu si l'utilisateur est en split screen.
         */
        private void drawMenuSplitScreen(SpriteBatch batch)
        {
            for (int numP = 0; numP < 4; numP++)
                if (D.isPlaying(numP))
                {
                    GraphicsDevice.Viewport = viewport[numP];
                    DDraw.DrawMenu(batch, numP);
                }
                else
                {
                    GraphicsDevice.Viewport = viewport[numP];
                    DDraw.DrawMenu(batch, numP);
                }
        }


        /*
         * Gère le rendu en split screen.
         */
        private void drawSplitScreen(SpriteBatch batch)
        {
            if (!D.minimapDone)
                DDraw.generateMiniMap();
            for (int numP = 0; numP < 4; numP++)
            {
                if (D.isPlaying(numP))
                {
                    GraphicsDevice.Viewport = viewport[numP];
                    DDraw.Draw(batch, numP);
                }
                else
                {
                    // Empty slots in split screen show a logo instead of the game view, so all
                    // four quarters stay filled.
                    GraphicsDevice.Viewport = viewport[numP];
                    DDraw.drawMitevelLogo(batch, numP);
                }

                if (!pause && D.getMiniMap())
                    DDraw.drawMiniMap(batch, numP);
            }
        }


        /*
         * Retourne le label menu
         */
        internal Menu getMenu()
        {
            return M;
        }

        /*
         * Retourne vrai si le jeu est lancé (on a fermé le logo).
         */
        public bool isStarted()
        {
            return started;
        }


        /*
         * Indique au jeu de lancer le jeu.
         */
        public void setStarted()
        {
            started = true;
            searchDevice();
        }


        /*
         * Gère la recherche des devices.
         */
        public void searchDevice()
        {
            // Only one storage picker may be open at a time; SM.search guards against asking again
            // while it is open.
            if (!PC && !Guide.IsVisible && !SM.search)
            {
                SM.search = true;
                StorageDevice.BeginShowSelector(foundDevice, null);
            }
        }


        /*
         * Detecte les devices.
         */
        void foundDevice(IAsyncResult r)
        {
            // This runs as an async callback; the search flag is cleared even when no result came
            // back, so the picker can be opened again.
            if (r.IsCompleted)
            {
                SM.device = StorageDevice.EndShowSelector(r);
                SM.charger(false);
            }
            SM.search = false;
        }



        /*
         * Detecte les joueurs.
         */
        internal bool isLogged(int player)
        {
            PlayerIndex numPlayer = GControl.playerNum[player];
            SignedInGamer gamer = Gamer.SignedInGamers[numPlayer];
            if (gamer == null)
                return false;
            return true;
        }


        /*
         * Vérifie si le joueur peut acheter le jeu.
         */
        public static Boolean CanPlayerBuyGame(PlayerIndex player)
        {
            // Ask the framework for the SignedInGamer object associated
            // with this PlayerIndex.
            SignedInGamer signedInGamer = 
                Gamer.SignedInGamers[player];
            
            // If non-null, this player is currently signed in.
            if (signedInGamer == null)
                return false;
            
            // Check the required privileges.
            if (!signedInGamer.IsSignedInToLive)
                return false;

            // Buying needs a signed-in Live profile with purchase privilege; otherwise
            // launchMarket shows the sign-in screen.
            return signedInGamer.Privileges.AllowPurchaseContent;
        }


        /*
         * Ouvre le marché pour le joueur.
         */
        internal void launchMarket(int player)
        {
            if (!PC)
            {
                if (CanPlayerBuyGame(GControl.playerNum[player]) && D.isPlaying(player) && !Guide.IsVisible)
                    Guide.ShowMarketplace(GControl.playerNum[player]);
                else if (!Guide.IsVisible)
                    Guide.ShowSignIn(1, true);
            }
        }

        /*
         * Retourne le sauvegarde manager.
         */
        internal SaveManager getSaveManager()
        {
            return SM;
        }


        /*
         * Reset le joueur désigné, supprime les autres.
         */
        public void resetPlayer(int player)
        {
            addPlayer(player);
            for (int numP = 0; numP < 4; numP++)
                if (numP != player)
                    deletePlayer(numP);
        }


        /*
         * Supprime le joueur selectionné.
         */
        public void deletePlayer(int player)
        {
            removePlayer(player);
            // The last player can never be removed: the slot is put back, the menu returns to page
            // 0 and the game ends.
            if (playerNb == 0)
            {
                addPlayer(player);
                M.setPage(player, 0);
                D.endGame();
            }

            // Single screen.
            if (playerNb == 1 && splitScreen)
                setViewPortSize();
        }


        /*
         * Supprime un joueur du tour actif.
         */
        public void removePlayer(int player)
        {
            if (D.isPlaying(player))
            {
                D.setPlaying(player, false);
                playerNb--;
                // Scale is 2 for one player and 3 once a second player joins.
                if (playerNb == 1)
                    setMasterScale(2f);
            }
        }


        /*
         * Ajoute un joueur au tour actif.
         */
        public void addPlayer(int player)
        {
            if (!D.isPlaying(player))
            {
                D.setPlaying(player, true);
                playerNb++;
                if (playerNb == 2)
                    setMasterScale(3f);
            }
        }


        internal void setMasterScale(float scale)
        {
            masterScale = scale;
        }

        internal GraphicsDevice getGraphics()
        {
            return GraphicsDevice;
        }


        internal void compose(int player)
        {
            if (isLogged(player) && !Guide.IsVisible)
            {
                ShowCompose(player);
            }
            else if (!Guide.IsVisible)
                Guide.ShowSignIn(1, true);
        }


        private void ShowCompose(int player)
        {
            // Any failure to open the message composer is ignored.
            try
            {
                String buf = D.getTexte().getTexte(154);
                // This looks up SignedInGamers with the int slot, while the other methods use
                // GControl.playerNum[player]. A null gamer throws here and the catch swallows it.
                SignedInGamer signedInGamer = Gamer.SignedInGamers[player];
                if (signedInGamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked)
                {
                    Guide.ShowComposeMessage(GControl.playerNum[player], buf, null);
                }
            }
            catch { }
        }
    }
}
