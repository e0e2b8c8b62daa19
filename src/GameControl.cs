/*
 * Turns gamepad or keyboard input into game, menu, join and purchase actions, once per update for
 * each polled player slot. checkButton picks the slots: only slot 0 when G.PC is true, and slots 0
 * to 3 otherwise. checkButtons takes a new snapshot, dispatches by mode in the order buying, menu,
 * in-game, join, and then copies the new snapshot into the old one. Every button query uses a
 * logical name such as "A" or "Left", which checkPress routes to the keyboard or pad mapping and
 * reduces to either a held test or a new-press test against the previous snapshot. Checks only
 * read stored snapshots, so every check made for a slot within one call sees the same press.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Diplomatie
{
    class GameControl
    {
        private Game1 G;
        private Data D;

        /// <summary>
        /// Per-slot pad snapshots indexed 0 to 3: padNew is the state read this update and padOld
        /// the state from the previous update of the same slot. Both stay null when G.PC is true,
        /// and the pad code paths only run when it is false.
        /// </summary>
        public GamePadState[] padOld;
        public GamePadState[] padNew;
        /// <summary>
        /// Maps slot index 0 to 3 to the XNA PlayerIndex that GamePad.GetState expects.
        /// </summary>
        public PlayerIndex[] playerNum;
        /// <summary>
        /// Keyboard snapshots used when G.PC is true; only slot 0 is polled then, so one pair
        /// serves the single keyboard player.
        /// </summary>
        public KeyboardState keyOld;
        public KeyboardState keyNew;

        public GameControl(Game1 G, Data D)
        {
            this.G = G;
            this.D = D;
            playerNum = new PlayerIndex[4];
            playerNum[0] = PlayerIndex.One;
            playerNum[1] = PlayerIndex.Two;
            playerNum[2] = PlayerIndex.Three;
            playerNum[3] = PlayerIndex.Four;

            // Old and new start out equal, so a button already held when this object is created is
            // not reported as a new press on the first update.
            if (!G.PC)
            {
                padOld = new GamePadState[4];
                padNew = new GamePadState[4];

                for (int i = 0; i < 4; i++)
                {
                    padOld[i] = GamePad.GetState(playerNum[i]);
                    padNew[i] = GamePad.GetState(playerNum[i]);
                }
            }
            else if (G.PC)
            {
                keyOld = Keyboard.GetState();
                keyNew = Keyboard.GetState();
            }
        }

        /// <summary>
        /// On PC only slot 0 is handled, because the keyboard has one shared state. Otherwise all
        /// four slots are handled every update, including slots with no pad connected.
        /// </summary>
        internal void checkButton()
        {
            if (G.PC)
            {
                checkButtons(0);
            }
            else if (!G.PC)
            {
                for (int i = 0; i < 4; i++)
                {
                    checkButtons(i);
                }
            }
        }

        /// <summary>
        /// The new snapshot is taken before any check and copied into old only after all checks;
        /// doing either at another point would make new-press tests compare a state with itself, so
        /// they would never fire. The modes exclude each other and are tried in priority order:
        /// G.buying before G.inMenu, then in-game play; a slot that is not yet playing only gets
        /// the join check.
        /// </summary>
        private void checkButtons(int player)
        {
            setNewState(player);

            if (G.buying)
            {
                checkBuyPress(player);
            }
            else if (G.inMenu)
            {
                checkMenuPress(player);
            }
            else if (D.isPlaying(player))
            {
                checkGamePress(player);

                // A playing slot whose pad reports disconnected forces a pause; this is checked
                // only in game, not in menus or while buying.
                if (!G.PC && !padNew[player].IsConnected)
                {
                    G.setPause();
                }
            }
            else
            {
                checkJoin(player);
            }

            setOldState(player);
        }

        #region Gestion des états

        private void setNewState(int player)
        {
            if (!G.PC)
            {
                padNew[player] = GamePad.GetState(playerNum[player]);
            }
            else
            {
                keyNew = Keyboard.GetState();
            }
        }

        /// <summary>
        /// Keeps this update's snapshot so the next update's new-press tests compare against it.
        /// </summary>
        private void setOldState(int player)
        {
            if (!G.PC)
            {
                padOld[player] = padNew[player];
            }
            else
            {
                keyOld = keyNew;
            }
        }

        #endregion

        #region Vérification des boutons

        /// <summary>
        /// Routes a logical button name to the keyboard or pad mapping. newPress true asks for a
        /// press that started this update; false asks whether the button is down now.
        /// </summary>
        private bool checkPress(int player, string s, bool newPress)
        {
            bool pressed = false;
            if (G.PC)
            {
                pressed = checkKeyPress(newPress, s);
            }
            else
            {
                pressed = checkPadPress(player, newPress, s);
            }

            return pressed;
        }

        /// <summary>
        /// Keyboard mapping: Enter, Escape and the arrow keys, then the X, C, S and D keys for A,
        /// B, X and Y, and the digit keys 1 to 4 for LB, RB, LT and RT. Names are matched
        /// case-sensitively with CompareTo, so "start" and "back" are lowercase while the others
        /// are capitalised; an unknown name leaves pressed false.
        /// </summary>
        private bool checkKeyPress(bool newPress, string s)
        {
            bool pressed = false;            
            if (s.CompareTo("start") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.Enter), keyOld.IsKeyDown(Keys.Enter), newPress);
            if (s.CompareTo("back") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.Escape), keyOld.IsKeyDown(Keys.Escape), newPress);
            if (s.CompareTo("Left") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.Left), keyOld.IsKeyDown(Keys.Left), newPress);
            if (s.CompareTo("Right") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.Right), keyOld.IsKeyDown(Keys.Right), newPress);
            if (s.CompareTo("Up") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.Up), keyOld.IsKeyDown(Keys.Up), newPress);
            if (s.CompareTo("Down") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.Down), keyOld.IsKeyDown(Keys.Down), newPress);
            if (s.CompareTo("A") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.X), keyOld.IsKeyDown(Keys.X), newPress);
            if (s.CompareTo("B") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.C), keyOld.IsKeyDown(Keys.C), newPress);
            if (s.CompareTo("X") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.S), keyOld.IsKeyDown(Keys.S), newPress);
            if (s.CompareTo("Y") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.D), keyOld.IsKeyDown(Keys.D), newPress);
            if (s.CompareTo("LB") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.D1), keyOld.IsKeyDown(Keys.D1), newPress);
            if (s.CompareTo("RB") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.D2), keyOld.IsKeyDown(Keys.D2), newPress);
            if (s.CompareTo("LT") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.D3), keyOld.IsKeyDown(Keys.D3), newPress);
            if (s.CompareTo("RT") == 0)
                pressed = checkPress(keyNew.IsKeyDown(Keys.D4), keyOld.IsKeyDown(Keys.D4), newPress);

            return pressed;
        }

        /// <summary>
        /// Pad mapping. Each direction accepts either the D-pad or the left stick, and the two are
        /// combined with OR at the end. An unknown name returns false.
        /// </summary>
        private bool checkPadPress(int player, bool newPress, string s)
        {
            bool pressedStick = false;
            bool pressed = false;

            if (s.CompareTo("start") == 0)
                pressed = checkPadPress(padNew[player].Buttons.Start, padOld[player].Buttons.Start, newPress);
            if (s.CompareTo("back") == 0)
                pressed = checkPadPress(padNew[player].Buttons.Back, padOld[player].Buttons.Back, newPress);
            if (s.CompareTo("Left") == 0)
            {
                // Left passes value 1 because checkStick maps 1 to a negative axis value, and on X
                // negative means left.
                pressedStick = checkStick(player, 0, newPress, 1);
                pressed = checkPadPress(padNew[player].DPad.Left, padOld[player].DPad.Left, newPress);
            }
            if (s.CompareTo("Right") == 0)
            {
                pressedStick = checkStick(player, 0, newPress, -1);
                pressed = checkPadPress(padNew[player].DPad.Right, padOld[player].DPad.Right, newPress);
            }
            if (s.CompareTo("Up") == 0)
            {
                // The stick's Y axis is positive upward, so Up passes value -1 (positive side) and
                // Down passes value 1 (negative side).
                pressedStick = checkStick(player, 1, newPress, -1);
                pressed = checkPadPress(padNew[player].DPad.Up, padOld[player].DPad.Up, newPress);
            }
            if (s.CompareTo("Down") == 0)
            {
                pressedStick = checkStick(player, 1, newPress, 1);
                pressed = checkPadPress(padNew[player].DPad.Down, padOld[player].DPad.Down, newPress);
            }
            if (s.CompareTo("A") == 0)
                pressed = checkPadPress(padNew[player].Buttons.A, padOld[player].Buttons.A, newPress);
            if (s.CompareTo("B") == 0)
                pressed = checkPadPress(padNew[player].Buttons.B, padOld[player].Buttons.B, newPress);
            if (s.CompareTo("X") == 0)
                pressed = checkPadPress(padNew[player].Buttons.X, padOld[player].Buttons.X, newPress);
            if (s.CompareTo("Y") == 0)
                pressed = checkPadPress(padNew[player].Buttons.Y, padOld[player].Buttons.Y, newPress);
            if (s.CompareTo("LB") == 0)
                pressed = checkPadPress(padNew[player].Buttons.LeftShoulder, padOld[player].Buttons.LeftShoulder, newPress);
            if (s.CompareTo("RB") == 0)
                pressed = checkPadPress(padNew[player].Buttons.RightShoulder, padOld[player].Buttons.RightShoulder, newPress);
            if (s.CompareTo("LT") == 0)
            {
                // A trigger counts as pressed for any non-zero value, with no dead zone. The
                // new-press form also requires the previous value to be exactly zero.
                pressed = padNew[player].Triggers.Left != 0;
                if (newPress)
                    pressed = pressed && padOld[player].Triggers.Left == 0;
            }
            if (s.CompareTo("RT") == 0)
            {
                pressed = padNew[player].Triggers.Right != 0;
                if (newPress)
                    pressed = pressed && padOld[player].Triggers.Right == 0;
            }

            // Either source counts, so in the new-press form a fresh D-pad press still reports
            // true while the stick is already held.
            if (pressed || pressedStick)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Turns two ButtonStates into booleans. stateOld tests != Released, which for the
        /// two-valued ButtonState is the same as == Pressed.
        /// </summary>
        private bool checkPadPress(ButtonState buttonNew, ButtonState buttonOld, bool newPress)
        {
            bool stateNew = (buttonNew == ButtonState.Pressed);
            bool stateOld = (buttonOld != ButtonState.Released);

            return checkPress(stateNew, stateOld, newPress);

        }

        /// <summary>
        /// Treats one axis of the left stick as a digital button. axe 0 reads X and any other value
        /// reads Y; value -1 selects the positive side and 1 the negative side.
        /// </summary>
        private bool checkStick(int player, int axe, bool newPress, int value)
        {
            float stickNew = 0f;
            float stickOld = 0f;
            if (axe == 0)
            {
                stickNew = padNew[player].ThumbSticks.Left.X;
                stickOld = padOld[player].ThumbSticks.Left.X;
            }
            else
            {
                stickNew = padNew[player].ThumbSticks.Left.Y;
                stickOld = padOld[player].ThumbSticks.Left.Y;
            }

            bool stateNew = false;
            bool stateOld = false;

 
            // Values within 0.2 of centre are ignored. Example: for Right (value -1), stickNew 0.5
            // gives stateNew true, while -0.5 or 0.1 give false.
            if ((stickNew < -0.2) || (stickNew > 0.2))
            {
                if (stickNew > 0 && value == -1)
                {
                    stateNew = true;
                }
                if (stickNew < 0 && value == 1)
                {
                    stateNew = true;
                }
            }
            // The previous state counts as held on either side beyond the dead zone. A stick
            // flipped from -0.5 to 0.5 between two updates is therefore not reported as a new
            // press.
            if ((stickOld < -0.2) || (stickOld > 0.2))
            {
                stateOld = true;
            }
            
            return checkPress(stateNew, stateOld, newPress);
        }


        /// <summary>
        /// Every query ends here. With newPress false it returns stateNew; with newPress true it
        /// returns stateNew only when stateOld was false. Example: a button down in both updates
        /// gives true for a held query and false for a new-press query.
        /// </summary>
        private bool checkPress(bool stateNew, bool stateOld, bool newPress)
        {
            bool pressed = stateNew;

            if (!newPress || (newPress && !stateOld))
            {
                return pressed;
            }
            return false;
        }

        #endregion

        #region Check In Game Button
        /// <summary>
        /// Runs for a playing slot outside menus. checkJoin runs first, so start still triggers its
        /// page resets. Movement and action buttons are read only when no dialogue is shown; during
        /// a dialogue only B is read, and it advances the dialogue.
        /// </summary>
        private void checkGamePress(int player)
        {

            checkJoin(player);

            if (D.noDialogue())
            {
                moveHero(player);

                if (checkPress(player, "LB", true))
                {
                    D.inverseMiniMap();
                }
                // X, Y and B use the held form, so launchAction is called on every update while
                // the button stays down. LB and A use the new-press form and act once per press.
                if (checkPress(player, "X", false))
                {
                    D.launchAction(player, 0);
                }
                if (checkPress(player, "Y", false))
                {
                    D.launchAction(player, 1);
                }
                if (checkPress(player, "B", false))
                {
                    D.launchAction(player, 2);
                }
                if (checkPress(player, "A", true))
                {
                    // A carry value of -1 means empty hands. A then tries to take resources; if
                    // nothing is taken near a friendly HQ, a lone player gets dialogue 66. When
                    // something is carried, A drops it.
                    int carry = D.getPerso().getCarry(player);
                    if (carry == -1)
                    {
                        bool didTake = D.takeRessources(player);
                        if (!didTake && D.isNearFriendlyHQ(player))
                        {
                            if (G.playerNb == 1)
                            {
                                D.getTexte().setDialogue(66);
                            }
                        }
                    }
                    else
                    {
                        D.dropRessources(player);
                    }

                }
            }
            else
            {
                if (checkPress(player, "B", true))
                {
                    D.checkDialogue();
                }
            }

            // Start uses the held form, so setPause is requested on every update while start is
            // down. On its first update the same press also reaches checkJoin above.
            if (checkPress(player, "start", false))
            {
                G.setPause();
            }
        }
        #endregion

        #region Check Join
        /// <summary>
        /// Handles a new press of start. A slot that is not playing is added, shown page 10 and
        /// given a hero, and the viewport is resized when this brings the count to two. In every
        /// case, each slot that is not playing is then set to page 2.
        /// </summary>
        private void checkJoin(int player)
        {

            if (checkPress(player, "start", true))
            {
                if (!D.isPlaying(player))
                {
                    G.addPlayer(player);
                    G.getMenu().setPage(player, 10);
                    if (G.playerNb == 2)
                    {
                        G.setViewPortSize();
                    }
                    D.createNewHero(player);
                }

                for (int i = 0; i < 4; i++)
                {
                    if (!D.isPlaying(i))
                    {
                        G.getMenu().setPage(i, 2);
                    }
                }
            }
        }
        #endregion

        #region Déplacement Hero
        /// <summary>
        /// The moving flag is cleared at the start of every update, and movePerso is only called
        /// with a non-zero offset. Later checks overwrite earlier ones on the same axis, so Left
        /// wins over Right and Down wins over Up. One horizontal and one vertical direction
        /// together give a diagonal such as (1, -1).
        /// </summary>
        private void moveHero(int player)
        {
            D.getPerso().setMoving(player, false);
            Point newPos = new Point();
            if (checkPress(player, "Right", false))
            {
                newPos.X = 1;
            }
            if (checkPress(player, "Left", false))
            {
                newPos.X = -1;
            }
            if (checkPress(player, "Up", false))
            {
                newPos.Y = -1;
            }
            if (checkPress(player, "Down", false))
            {
                newPos.Y = 1;
            }
            if (newPos != new Point())
            {
                D.movePerso(player, newPos);
            }
        }
        #endregion
	
        #region Check Menu Press
        /// <summary>
        /// Handles one slot in menus. page is read once and used for the cursor bounds, but the
        /// page blocks re-read M.getPage, so a page change made earlier in this call is seen by
        /// later blocks.
        /// </summary>
        internal void checkMenuPress(int player)
        {
            Menu M = G.getMenu();
            int page = M.getPage(player);

            //Rescente les mouvements dans le menu (Sauf Lorsque en chargement de save)

            if (!G.getSaveManager().isLoading() || !G.getSaveManager().isFullLoad())
            {
                // Cursor movement is skipped only while G.getSaveManager() reports both isLoading
                // and isFullLoad. Each move is bounded by the page's button grid: with
                // getButtonNb(page).Y equal to 3, Y stays between 0 and 2, and a press at the edge
                // does nothing.
                if (M.getCurseur(player).Y < M.getButtonNb(page).Y - 1 && checkPress(player, "Down", true))
                {
                    M.moveCurseurY(player, 1);   
                }
                if (M.getCurseur(player).Y > 0 && checkPress(player, "Up", true))
                {
                    M.moveCurseurY(player, -1);
                }
                if (M.getCurseur(player).X < M.getButtonNb(page).X - 1 && checkPress(player, "Right", true))
                {
                    M.moveCurseurX(player, 1);
                }
                if (M.getCurseur(player).X > 0 && checkPress(player, "Left", true))
                {
                    M.moveCurseurX(player, -1);
                }
            }

            //Check en fonction de la page
            if (G.isStarted() && D.isPlaying(player)) {

                //Menu Princiapl (0)
                if (M.getPage(player) == 0)
                {
                    #region Menu Principal
                    // Main menu: X opens compose outside trial mode. A acts on the cursor cell of
                    // a two-column grid: (0,0) page 1, (0,1) page 3, (0,2) page 9, (1,0) page 4,
                    // (1,1) load a save, or open the market in trial mode, and (1,2) page 6. Back
                    // exits the game.
                    if (!G.trial && checkPress(player, "X", true))
                    {
                        G.compose(player); 
                    }

                    if (checkPress(player, "A", true))
                    {
                        if (M.getCurseur(player).X == 0 && M.getCurseur(player).Y == 0)
                        {
                            M.setPage(player, 1);
                        }
                        else if (M.getCurseur(player).X == 0 && M.getCurseur(player).Y == 1)
                        {
                            M.setPage(player,3);
                        }
                        else if (M.getCurseur(player).X == 0 && M.getCurseur(player).Y == 2)
                        {
                            M.setPage(player, 9);
                        }
                        else if (M.getCurseur(player).X == 1 && M.getCurseur(player).Y == 0)
                        {
                            M.setPage(player, 4);
                        }
                        else if (M.getCurseur(player).X == 1 && M.getCurseur(player).Y == 1)
                        {
                            if (!G.trial)
                            {
                                G.getSaveManager().charger(true);
                            }
                            else
                            {
                                G.launchMarket(player);
                            }
                        }
                        else if (M.getCurseur(player).X == 1 && M.getCurseur(player).Y == 2)
                        {
                            M.setPage(player, 6);
                        }
                        
                    }

                    if (checkPress(player, "back", true))
                    {
                        G.Exit();
                    }
                    #endregion
                }
                //Menu A propos (1)
                else if (M.getPage(player) == 1)
                {
                    #region A propos
                    // A moves the cursor one column to the right. On the last column it returns to
                    // page 0, or to the pause page 10 when G.pause is set.
                    if (checkPress(player, "A", true)) {
                        if (M.getCurseur(player).X < M.getButtonNb(page).X - 1)
                        {
                            M.moveCurseurX(player, 1);
                        }
                        else
                        {
                            if (!G.pause)
                            {
                                M.setPage(player, 0);
                            }
                            else
                            {
                                M.setPage(player, 10);
                            }
                        }
                    }
                    #endregion
                }
                //Sélection des Joueurs (2)
                else if (M.getPage(player) == 2)
                {
                    #region Sélection des Joueurs
                    if (checkPress(player, "start", true))
                    {
                        G.deletePlayer(player);
                        // The joiner block below reads the same press: it must not add the player
                        // back.
                        return;
                    }

                    //Si le Joueur Rejoint
                    if (checkPress(player, "A", true) && D.isPlaying(player))
                    {
                        // Copies each playing slot's cursor row into D.head before leaving the
                        // menu. The map is loaded only when the game is not resuming from pause.
                        for (int i = 0; i < 4; i++)
                        {
                            if (D.isPlaying(i))
                            {
                                D.head[i] = G.getMenu().getCurseur(i).Y;
                            }
                        }
                        if (!G.pause)
                        {
                            D.loadMap(G.Content);
                        }
                        // With one player and no pause, the page is set back to 2; with one player
                        // during pause, a different cursor column changes the hero's camp. With
                        // several players, only a paused game resets the page to 2. Every case
                        // then clears pause and menu mode and resizes the viewport.
                        if (G.playerNb == 1)
                        {
                            if (!G.pause)
                            {
                                M.setPage(player, 2);
                            }
                            else
                            {
                                int camp = D.getPerso().getCamp(player);
                                int newCamp = M.getCurseur(player).X;
                                if (M.getCurseur(player).X != camp)
                                {
                                    D.setPerso(player, newCamp);
                                }
                            }

                        }
                        else
                        {
                            if (G.pause)
                            {
                                M.setPage(player, 2);
                            }
                        }

                        G.pause = false;
                        G.inMenu = false;
                        G.setViewPortSize();                  
                    }
                    #endregion
                }
                //Explications des Régles (3)
                else if (M.getPage(player) == 3)
                {
                    #region Explications des Régles
                    // A records the game info, moves to player selection and marks the slot as
                    // playing.
                    if (checkPress(player, "A", true))
                    {
                        D.setGameInfo();
                        M.setPage(player, 2);
                        D.setPlaying(player, true);
                    }
                    #endregion
                }
                //Options (4)
                else if (M.getPage(player) == 4 && D.isPlaying(player))
                {
                    #region Options
                    // Settings follow the cursor on every update without any press. Row 0 sets the
                    // music volume from the column, row 1 the sound volume, and row 2 the language
                    // when the column differs from the current one.
                    if (M.getCurseur(player).Y == 0)
                    {
                        G.getSaveManager().setMusic(M.getCurseur(player).X);
                        D.getSoundManager().setMusicVolume(M.getCurseur(player).X);
                    }
                    if (M.getCurseur(player).Y == 1)
                    {
                        G.getSaveManager().setSound(M.getCurseur(player).X);
                        D.getSoundManager().setSoundVolume(M.getCurseur(player).X);
                    }
                    if (M.getCurseur(player).Y == 2 && M.getCurseur(player).X != D.langage)
                    {
                        D.setLangage(M.getCurseur(player).X);
                    }

                    // B saves the settings. The same press then also reaches the shared B handling
                    // after the page blocks, which leaves this page.
                    if (checkPress(player, "B", true))
                    {
                        G.getSaveManager().sauver(false);
                    }
                    #endregion
                }
                //Market (6)
                else if (M.getPage(player) == 6)
                {
                    #region Market
                    // Same column-advance pattern as page 1, except that the last column always
                    // returns to page 0.
                    if (checkPress(player, "A", true)) {
                        if (M.getCurseur(player).X < M.getButtonNb(page).X - 1)
                        {
                            M.moveCurseurX(player, 1);
                        }
                        else
                        {
                            M.setPage(player, 0);
                        }
                    }
                    #endregion
                }
                //LobbyChat (7)
                else if (M.getPage(player) == 7)
                {
                    #region LobbyChat
                    // Back removes the player and returns to page 2.
                    if (checkPress(player, "back", true))
                    {
                        G.deletePlayer(player);
                        M.setPage(player, 2);
                    }
                    // B advances the dialogue and leaves menu and pause.
                    if (checkPress(player, "B", true))
                    {
                        D.checkDialogue();
                        G.inMenu = false;
                        G.pause = false;
                    }
                    #endregion
                }
                //ComposeType(8) pour PC
                else if (M.getPage(player) == 8)
                {

                }
                //Pause (10)
                else if (M.getPage(player) == 10 && D.isPlaying(player))
                {
                    #region Pause
                    // Pause actions by cursor row: 1 saves unless in trial mode, 2 applies a camp
                    // change from the column and resumes play, 4 opens page 1 and 5 opens page 4.
                    if (checkPress(player, "A", true))
                    {
                        if (M.getCurseur(player).Y == 1 && !G.trial)
                        {
                            G.getSaveManager().sauver(true);
                        }
                        if (M.getCurseur(player).Y == 2)
                        {
                            int camp = D.getPerso().getCamp(player);
                            int newCamp = M.getCurseur(player).X;
                            if (newCamp != camp)
                            {
                                D.setPerso(player, newCamp);
                            }
                            G.pause = false;
                            G.inMenu = false;
                        }
                        if (M.getCurseur(player).Y == 4)
                        {
                            M.setPage(player, 1);
                        }
                        if (M.getCurseur(player).Y == 5)
                        {
                            M.setPage(player, 4);
                        }
                    }

                    // Back removes the player and shows page 2 while the game is paused.
                    if (checkPress(player, "back", true))
                    {
                        G.deletePlayer(player);
                        if (G.pause)
                        {
                            M.setPage(player, 2);
                        }
                    }
                    // B resumes play.
                    if (checkPress(player, "B", true))
                    {
                        G.inMenu = false;
                        G.pause = false;
                    }
                    #endregion
                }
                // NE RIEN AJOUTER APRES CE BLOC !!!


                //GESTION DU BOUTON B que si pas en pause
                if (checkPress(player, "B", true) && M.getPage(player) != 10)
                {
                    // Shared B handling for every page except 10. When not paused, page 0 stays,
                    // page 2 goes to page 3 and resets the player, and any other page goes to page
                    // 0. When paused, any page returns to page 10. Because checks read stored
                    // states, B pressed on page 4 or 7 also reaches here in the same update; on
                    // page 7 the block above clears pause first, so the slot lands on page 0.
                    if (!G.pause) //PAUSE
                    {
                        #region Back to PrincipalMenu
                        if (M.getPage(player) != 0 && M.getPage(player) != 2)
                        {
                            M.setPage(player, 0);
                        }
                        else if (M.getPage(player) == 2)
                        {
                            M.setPage(player, 3);
                            G.resetPlayer(player);
                        }
                        #endregion
                    }
                    else
                    {
                        M.setPage(player, 10);
                    }
                }               
            }
            else //Cas Premier Joueur
            {
                // Reached when the game has not started or this slot is not playing, and it only
                // handles the first start. Once G.secondes reaches 6, A takes the language from
                // the cursor column, loads the texts, adds the slot and opens main menu page 0.
                if (checkPress(player, "A", true) && G.secondes >= 6f && !G.isStarted())
                {
                    D.langage = G.getMenu().getCurseur(player).X;
                    D.getTexte().loadTexte();
                    G.addPlayer(player);
                    G.setStarted();
                    G.getMenu().setPage(player, 0);
                }
            }

            //Cas d'un joinerl
            if (M.getPage(player) == 2)
            {
                // Joining from page 2: start on a slot that is not playing adds it with a hero,
                // resizes the viewport when it makes two players, and shows page 10 when paused.
                if (checkPress(player, "start", true) && !D.isPlaying(player))
                {
                    G.addPlayer(player);
                    D.createNewHero(player);
                    if (G.playerNb == 2)
                    {
                        G.setViewPortSize();
                    }

                    if (G.pause)
                    {
                        G.getMenu().setPage(player, 10);
                    }
                }

                // Back on a playing slot removes it.
                if (checkPress(player, "back", true) && D.isPlaying(player))
                {
                    G.deletePlayer(player);
                }
            }
        }
    

        #endregion

        #region CheckBuyPress

        /// <summary>
        /// Purchase prompt: A opens the market for this slot. B closes the prompt and returns this
        /// slot to page 0. While this slot is playing, B also calls deletePlayer for every other
        /// index, whether or not that index is playing.
        /// </summary>
        private void checkBuyPress(int player)
        {

            if (checkPress(player, "A", true))
            {
                G.launchMarket(player);
            }
            if (checkPress(player, "B", true))
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i != player && D.isPlaying(player))
                    {
                        G.deletePlayer(i);
                    }
                }
                G.getMenu().setPage(player, 0);
                G.buying = false;
            }
        }
        #endregion
    }

}
