/*
 * Draws every screen of the game for one index SN: the in-game frame, the menus, the logo sequence
 * and a buy screen. The constructor builds one DrawSlave and hands it to a MapDraw and a
 * PersoDraw, so all three drawers work through the same object, and Load forwards the content
 * manager to it. Draw layers map, characters, map attacks and bullets, then adds the HUD, dialogue
 * box and history panel only while G.pause is false. DrawMenu branches on the menu page of SN and
 * calls the page helpers, and DrawLogo switches on the elapsed seconds in G.secondes. All
 * displayed strings are fetched by numeric index through D.getTexte(), so moving text means
 * changing those indices here.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Diplomatie
{
    class DataDraw
    {
        /// <summary>
        /// G and D are the constructor arguments and are read on every draw; the remaining fields
        /// are built from them once in the constructor and never replaced.
        /// </summary>
        Game1 G;
        Data D;
        /// <summary>
        /// Taken once from D.getWindowManager(); drawBullet reads from it the visible rectangle and
        /// scroll position of SN.
        /// </summary>
        WindowManager WM;
        /// <summary>
        /// The one DrawSlave instance; map and perso receive this same object, so every helper in
        /// this class and both sub-drawers draw through it.
        /// </summary>
        DrawSlave DS;
        MapDraw map;
        PersoDraw perso;
        /// <summary>
        /// DS has to be created before map and perso because both constructors take it as an
        /// argument; reordering these lines would pass them a null.
        /// </summary>
        public DataDraw(Game1 G,Data D)
        {
			this.G = G;
            this.D = D;
            WM = D.getWindowManager();
            DS = new DrawSlave(G,D);
            map = new MapDraw(G,D,DS);
            perso = new PersoDraw(G,D, DS);
        }
        //load during construction phase
        public void Load(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Only DS is given the content manager here; map and perso get nothing from this call.
            DS.Load(content);
        }
        /// <summary>
        /// The world layers are drawn in a fixed order (terrain, characters, attacks, bullets), and
        /// that call order is the only layering shown here. The HUD layers come last so they sit
        /// over the world.
        /// </summary>
        internal void Draw(SpriteBatch batch, int SN)
        {
            map.highDraw(batch,SN);
            perso.highDraw(batch,SN);
            map.highDrawAttack(batch, SN);
            drawBullet(batch,SN);
            // While G.pause is true the world is still drawn but the interface, dialogue box and
            // history panel are all hidden.
            if (!G.pause)
            {
                drawInterface(batch, SN);
                drawDialogue(batch, SN);
                drawHistory(batch, SN);
            }
        }
        /// <summary>
        /// Shows the three stats of SN, three values derived from them, and progress toward five
        /// badges. It is reached from drawMenuPause when the cursor is on row 0, and draws on top
        /// of that page.
        /// </summary>
        private void drawMenuStatistique(SpriteBatch batch, int SN)
        {
            Vector2 pos = new Vector2(0, 0);

            int str = D.getPerso().getSTR(SN);
            int dex = D.getPerso().getDEX(SN);
            int def = D.getPerso().getDEF(SN);


            pos = new Vector2(225, 120);
            string str2 = D.getTexte().getTexte(13);
            DS.DrawTexte(batch, str2 + " : " + str, pos, Color.Black,0.75f);
            pos = new Vector2(400, 120);
            str2 = D.getTexte().getTexte(14);
            DS.DrawTexte(batch, str2 + " : " + dex, pos, Color.Black, 0.75f);
            pos = new Vector2(575, 120);
            str2 = D.getTexte().getTexte(15);
            DS.DrawTexte(batch, str2 + " : " + def, pos, Color.Black, 0.75f);

            pos = new Vector2(250, 160);
            str2 = D.getTexte().getTexte(16);
            // str / 2 is integer division, so an STR of 7 shows 3 and an STR of 1 shows 0.
            DS.DrawTexte(batch, str2 + " : " + (str / 2), pos, Color.Black, 0.5f);
            pos = new Vector2(425, 160);
            // The float cast happens before dividing, so the fraction survives. Worked example:
            // dex 10 gives 0.5 + 10/20 = 1.0 and dex 5 gives 0.75; with integer division dex 5
            // would have shown 0.5.
            float move = 0.5f+(float)dex/20;
            str2 = D.getTexte().getTexte(17);
            DS.DrawTexte(batch, str2 + " : " + move, pos, Color.Black, 0.5f);
            pos = new Vector2(600, 160);
            str2 = D.getTexte().getTexte(18);
            // Life is cast to int, which truncates toward zero, so a life of 12.8 out of 20 reads
            // 12/20.
            DS.DrawTexte(batch, str2 + " : " + (int)D.getPerso().getLife(SN) + "/" + D.getPerso().getMaxLife(SN), pos, Color.Black, 0.5f);

            //badge
			for(int i = 0; i < 5;i++)
			{
				// Each of the five badge rows sits 50 pixels below the previous one, starting at y
				// 245. The badge image for row i is picked from its level and index and drawn
				// before any progress text, at x 275.
				pos = new Vector2(275, 245 + 50 * i);
				int level = D.getBadgeLevel(SN,i);
				DS.setRectangle(DS.IBadge,level,i, 5,5);
				DS.draw(batch, DS.IBadge, pos);
				// Progress text is written only when D.getBadge(SN,i) is not 4; at 4 the row shows
				// only the image.
				if(D.getBadge(SN,i) != 4)
				{
					if(i==0)
					{
						int sanglier = D.getTexte().getKilledBeast(SN,0);
						int ours = D.getTexte().getKilledBeast(SN,1);
						int ennemy_sanglier = D.getTexte().getKilledBeast(SN,2);
						int ennemy_ours = D.getTexte().getKilledBeast(SN,3);
						int  badge = D.getBadge(SN,0);
						int badge_sanglier = D.getBadgeBeast(badge,0);
						int badge_ours= D.getBadgeBeast(badge,1);
						int badge_ennemy_sanglier = D.getBadgeBeast(badge,2);
						int badge_ennemy_ours = D.getBadgeBeast(badge,3);
						
						str2 = D.getTexte().getTexte(110);
						string str3 = D.getTexte().getTexte(111);
						string str4 = D.getTexte().getTexte(112);
						string str5 = D.getTexte().getTexte(113);
						// The separator is a backslash char; adding a char to a string
						// concatenates its character, so 3 kills against a target of 10 read 3\10.
						DS.DrawTexte(batch,str2 + " " + sanglier + '\\' + badge_sanglier + "     " + str3 + " " + ours + '\\' + badge_ours,new Vector2(pos.X + 50,pos.Y), Color.Black, 0.6f);
						DS.DrawTexte(batch,str4 + " " + ennemy_sanglier + '\\' + badge_ennemy_sanglier + "     " + str5 + " " + ennemy_ours + '\\' + badge_ennemy_ours,new Vector2(pos.X + 50,pos.Y + 20), Color.Black, 0.6f);
					}
					if(i==1)
					{
						int gathered = D.getTexte().getGathered(SN);
						int badge_ressource = D.getBadgeRessource(SN);
						str2 = D.getTexte().getTexte(114);
						DS.DrawTexte(batch,str2 + " " + gathered + '\\' + badge_ressource, new Vector2(pos.X + 50,pos.Y + 10), Color.Black, 0.6f);
					}
					if(i==2)
					{
						// getExploration takes no SN, unlike the other rows, and is divided by 100
						// after the float cast, so a value of 2550 is shown as 25.5.
						float exploration = (float) D.getTexte().getExploration() / 100;
						int badge_exploration = D.getBadgeExploration(SN);
						str2 = D.getTexte().getTexte(115);
						// The trailing '%' char comes after the target, so the line reads like
						// 25.5\30%.
						DS.DrawTexte(batch,str2 + " " + exploration + '\\' + badge_exploration + '%', new Vector2(pos.X + 50,pos.Y + 10), Color.Black, 0.6f);
					}
					if(i==3)
					{
						// Row 3 compares the kill count of SN with its fight target.
						int kill = D.getTexte().getKill(SN);
						int badge_fight = D.getBadgeFight(SN);
						str2 = D.getTexte().getTexte(116);
						DS.DrawTexte(batch,str2 + " " + kill + '\\' + badge_fight, new Vector2(pos.X + 50,pos.Y + 10), Color.Black, 0.6f);
					}
					if(i==4)
					{
						// Row 4 shows the star count of SN against the next star threshold in the
						// same count\target form.
						int star = D.getStar(SN);
						int next_star = D.getNextStar(SN);
						str2 = D.getTexte().getTexte(117);
						DS.DrawTexte(batch,str2 + " " + star + '\\' + next_star, new Vector2(pos.X + 50,pos.Y + 10), Color.Black, 0.6f);
					}
				}
			}
		}
        /// <summary>
        /// Draws a grey backing square, the minimap texture, and coloured dots for visible towns,
        /// active players and other visible characters. An SN of -1 uses a 1x layout and any other
        /// SN doubles every size. Each dot sits at mapPos plus its cell coordinate times 1.5 (the
        /// minimap's own draw scale) times the layout factor.
        /// </summary>
        public void drawMiniMap(SpriteBatch batch,int SN)
        {
            Color c;
            Vector2 posToDraw;

			// The corner position depends on SN and on the world size in D.getWorld().X.
			Vector2 mapPos = getMiniPos(SN,D.getWorld().X); 
            DS.setRectangle(DS.IPixel);
            // Worked example: a mapSize.X of 60 gives (60 + 4) * 1.5 / 16 = 6.0, doubled to 12.0
            // when SN is not -1. The square is drawn 3 pixels up and left of mapPos so it frames
            // the minimap.
            float scale = (G.mapSize.X + 4) * 1.5f / 16;
            if (SN != -1) scale *= 2;
            DS.draw(batch, DS.IPixel, new Vector2(mapPos.X - 3, mapPos.Y - 3),Color.DimGray,scale,0, false);

            // scale is reused from here on as the layout factor, 2 or 1, for the minimap texture
            // and all dots.
            if (SN != -1) scale = 2;
            else scale = 1;

            // The minimap texture is built on first use: when DS.IMiniMap is still null,
            // map.generateMiniMap() is called before drawing it.
            if (DS.IMiniMap == null) map.generateMiniMap();
            DS.setRectangle(DS.IMiniMap);
            DS.draw(batch,DS.IMiniMap, mapPos, Color.White, 1.5f * scale, 0, false);

            DS.setRectangle(DS.IPixel);
            for (int town = 0; town < D.getTown().getTownNb(); town++)
            {
                // A town is skipped when its X is -1 or when D.getMap() reports its cell as not
                // visible.
                if (D.getTown().getPos(town).X != -1 && D.getMap().isVisible(D.getTown().getPos(town)))
                {
                    Point towni = D.getTown().getPos(town);
                    int camp = D.getTown().getCamp(town);
                    // Towns with a camp get a 0.325 dot offset back by 0.5 cell units; camp -1
                    // towns get a bigger 0.5 dot offset back by 1 unit, both offsets multiplied by
                    // the layout factor.
                    if (camp != -1)
                    {
                        c = DS.getTownColor(camp);
                        posToDraw = new Vector2(mapPos.X + (towni.X * 1.5f - 0.5f) * scale, mapPos.Y + (towni.Y * 1.5f - 0.5f) * scale);

                        DS.draw(batch, DS.IPixel, posToDraw, c, 0.325f * scale, 0, false);
                    }
                    else
                    {
                        c = DS.getTownColor(camp);
                        posToDraw = new Vector2(mapPos.X + (towni.X * 1.5f - 1) * scale, mapPos.Y + (towni.Y * 1.5f - 1) * scale);

                        DS.draw(batch, DS.IPixel, posToDraw, c, 0.5f * scale, 0, false);

                    }
                }
            }
            // Players 0 to 3 are drawn whenever D.isPlaying says so, with no visibility test, and
            // with a larger dot (0.25) than other characters.
            for (int player = 0; player < 4; player++)
            {
                if (D.isPlaying(player))
                {
                    Point towni = D.getPerso().getCasePos(player);
                    int camp = D.getPerso().getCamp(player);
                    c = DS.getTownColor(camp);
                    posToDraw = new Vector2(mapPos.X + (towni.X * 1.5f ) * scale, mapPos.Y + (towni.Y * 1.5f ) * scale);
                    DS.draw(batch, DS.IPixel, posToDraw, c, 0.25f * scale, 0, false);
                }
            }
            for (int perso = 0; perso < D.getPerso().getNb(); perso++)
            {
                // Only the character whose index equals SN is skipped, so with SN of -1 no
                // character is skipped by this test.
                if (perso != SN && D.getMap().isVisible(D.getPerso().getCasePos(perso)))
                {
                    Point towni = D.getPerso().getCasePos(perso);
                    int camp = D.getPerso().getCamp(perso);
                    int type = D.getPerso().getType(perso);
                    // A camp below 8 is always drawn at 0.1 in its camp colour. Other camps use
                    // type % 4: remainder 0 draws nothing, and 1, 2 or 3 draw a dot of 0.1, 0.2 or
                    // 0.3 in the camp -1 colour.
                    if (camp < 8) //joueur
                    {
                        c = DS.getTownColor(camp);
                        posToDraw = new Vector2(mapPos.X + (towni.X * 1.5f) * scale, mapPos.Y + (towni.Y * 1.5f ) * scale);
                        DS.draw(batch, DS.IPixel, posToDraw, c, 0.1f * scale, 0, false);
                    }
                    else
                    {
                        if (type % 4 != 0)
                        {
                            c = DS.getTownColor(-1);
                            float sizeScale = ((type % 4)*0.1f);
                            posToDraw = new Vector2(mapPos.X + (towni.X * 1.5f ) * scale, mapPos.Y + (towni.Y * 1.5f ) * scale);
                            DS.draw(batch, DS.IPixel, posToDraw, c, sizeScale * scale, 0, false);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Worked example: world 1 gives 45 * (1 + 2) = 135, so SN 0 returns (665, 465); SN 1 to 3
		/// each use their own corner formula. Any other SN, including -1, returns the fixed (60,
		/// 60).
		/// </summary>
		private Vector2 getMiniPos(int SN, int world)
		{
			int size = 45;
			if (SN == 0)
				return new Vector2(800-size * (world +2), 600-size * (world+2));
			else if (SN == 1)
				return new Vector2(0-size * (world +2), 600-size * (world+2));
            else if (SN == 2)
                return new Vector2(800-size * (world + 2), 0-size * (world + 2));
            else if (SN == 3)
                return new Vector2(0-size * (world+2), 0-size * (world+2));
			return new Vector2(60,60);
		}
	
		/// <summary>
		/// Only D.dialogue[0] is read: -1 or below hides the box, 66 hands over to drawAdvice, and
		/// any other value shows six lines of that dialogue with an ABXY prompt.
		/// </summary>
		private void drawDialogue(SpriteBatch batch,int SN)
		{
			Vector2 pos = new Vector2(70,425);
            if (D.dialogue[0] > -1 && D.dialogue[0] != 66)
			{
                Color c = Color.White;
                // Dialogues 0 to 5, and 14, tint the box light green; all others keep it white.
                if (D.dialogue[0] < 6 || D.dialogue[0] == 14)
                    c = Color.LightGreen;

				DS.setRectangle(DS.IHUD[0]);
                DS.draw(batch,DS.IHUD[0],new Vector2(0,400),c,3.12f,0, false);

                for (int i = 0; i < 6; i++)
                {
					string texte = D.getTexte().getDialogue(D.dialogue[0],i);
                    // pos.X is halved, so every line starts at x 35, each 22 pixels below the
                    // previous one from y 425.
                    DS.DrawTexte(batch,texte,new Vector2(pos.X/2,pos.Y + 22 * i),Color.Black,0.7f,false);
                }

                DS.setRectangle(DS.ABXY, 1, 0);
                DS.draw(batch, DS.ABXY, new Vector2(720, 520), Color.White, 0.75f, 0, false);

				// Dialogues 31 to 51 also show a badge image. Worked example: 38 gives lvl (38 -
				// 31) / 4 = 1 and badge_n 7 % 4 = 3, so setRectangle receives 4 and 1; the upper
				// bound 51 gives lvl 5 and badge_n 0.
				if (D.dialogue[0] > 30 && D.dialogue[0] <= 51)
				{
					int lvl = (D.dialogue[0] - 31) / 4;
					int badge_n = (D.dialogue[0] - 31) % 4;
					DS.setRectangle(DS.IBadge, badge_n+1, lvl, 5, 5);
                    DS.draw(batch, DS.IBadge, new Vector2(650, 450), Color.White, 1f, 0, false);
				}
            }
            if (D.dialogue[0] == 66)
            {
                drawAdvice(batch, SN);
            }
		}

        /// <summary>
        /// Shows up to five advice lines about the town of SN, each on its own fixed row 22 pixels
        /// apart from y 425, so lines that do not apply leave gaps. doing counts the lines written;
        /// when it stays 0 a single fallback line is placed on the fourth row, y + 66.
        /// </summary>
        private void drawAdvice(SpriteBatch batch, int SN)
        {
            DS.setRectangle(DS.IHUD[0]);
            Color c = Color.White;
            DS.draw(batch, DS.IHUD[0], new Vector2(0, 400), c, 3.12f, 0, false);

            DS.setRectangle(DS.ABXY, 1, 0);
            DS.draw(batch, DS.ABXY, new Vector2(720, 520), Color.White, 0.75f, 0, false); 
            
            int town = D.getPerso().getTown(SN);
            Vector2 pos = new Vector2(60, 425);
            string str = "";
            int doing = 0;
            // Resource 1 triggers below 15 and resource 0 below 50 (both strict), threat at 60 or
            // more, and the two remaining-resource checks below 5.
            if (D.getTown().getRessource(town,1) < 15)
            {
                str = D.getTexte().getTexte(118);

                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y + 0), Color.Black, 0.7f, false);
                doing++;
            }
            if (D.getTown().getRessource(town,0) < 50)
            {
                str = D.getTexte().getTexte(119);

                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y + 22), Color.Black, 0.7f, false);
                doing++;
            }
            if (D.getTown().getThreat(town) >= 60)
            {
                str = D.getTexte().getTexte(120);

                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y + 44), Color.Black, 0.7f, false);
                doing++;
            }
            // getRemainingRessource is called on D.getMap() with the town index, not on
            // D.getTown().
            if (D.getMap().getRemainingRessource(town,2) < 5)
            {
                str = D.getTexte().getTexte(121);

                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y + 66), Color.Black, 0.7f, false);
                doing++;
            }
            if (D.getMap().getRemainingRessource(town,1) < 5)
            {
                str = D.getTexte().getTexte(122);

                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y + 88), Color.Black, 0.7f, false);
                doing++;
            }
            if (doing == 0)
            {
                str = D.getTexte().getTexte(123);

                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y + 66), Color.Black, 0.7f, false);
            }
        }

		/// <summary>
		/// The panel appears while D.history is above -1; its exact value is not read beyond that,
		/// and the lines are always texts 0 to 7. Positions are halved: the logo lands at (40, 30)
		/// and line i at (60, 30 + 25 * (i + 1)).
		/// </summary>
		private void drawHistory(SpriteBatch batch, int SN)
		{
			Vector2 pos = new Vector2(80,60);
			if(D.history > -1)
			{
				DS.setRectangle(DS.ILogo[1]);
				DS.draw(batch,DS.ILogo[1],new Vector2(pos.X/2,pos.Y / 2),Color.White, 0.4f,0);

				for(int i = 0; i < 8;i++)
				{
					string text = D.getTexte().getTexte(i);
					DS.DrawTexte(batch,text, new Vector2((pos.X+40)/2,(pos.Y + 50 * (i+1))/2), Color.Black, 0.5f);
				}
			}
		}
        /// <summary>
        /// Three action slots at x 250, 375 and 500, each an ABXY image plus an icon, both tinted
        /// by DS.getWaitColor of the wait value of slot 0, 1 or 2 for SN, truncated to int first. A
        /// column on the left then lists inhabitants over maximum, resource 1 and resource 0 of the
        /// town of SN, in 30-pixel steps.
        /// </summary>
        private void drawInterface(SpriteBatch batch, int SN)
        {
            DS.setRectangle(DS.ABXY, 2, 0);
            int power = (int)D.getPerso().getWait(SN, 0);
            Color c = DS.getWaitColor(power);
            DS.draw(batch, DS.ABXY, new Vector2(250, 500), c, 1, 0, false);
            DS.setIconRectangle(1, 0);
            DS.draw(batch, DS.IIcon, new Vector2(300, 500),c, 1.5f, 0, false);
            DS.setRectangle(DS.ABXY, 3, 0);
            power = (int)D.getPerso().getWait(SN, 1);
            c = DS.getWaitColor(power);
			DS.draw(batch,DS.ABXY, new Vector2(375,500), c, 1,0, false);
            DS.setIconRectangle(0, 1);
            DS.draw(batch, DS.IIcon, new Vector2(425, 505), c, 1.5f, 0, false);
			DS.setRectangle(DS.ABXY, 1, 0);
			power = (int)D.getPerso().getWait(SN, 2);
			c = DS.getWaitColor(power);
			DS.draw(batch,DS.ABXY, new Vector2(500,500), c, 1,0, false);
			DS.setIconRectangle(9, 13);
			DS.draw(batch,DS.IIcon, new Vector2(550,505), c, 1.5f,0, false);
            //recolte
            DS.setIconRectangle(9, 8);
            DS.draw(batch, DS.IIcon, new Vector2(70, 250), false);
            // The town index comes from D.getPerso().getTown(SN), the same lookup drawAdvice uses,
            // so both panels describe the same town.
            int town = D.getPerso().getTown(SN);
            int hab = D.getTown().getHabitantNb(town);
            int max = D.getTown().getMaxHabitant(town);
            DS.DrawTexte(batch, hab + "/"+max, new Vector2(95, 245), Color.Black, false);

            DS.setIconRectangle(9, 10);
            DS.draw(batch, DS.IIcon, new Vector2(70, 280), false);
            int food = D.getTown().getRessource(town, 1);
            DS.DrawTexte(batch, food+"", new Vector2(95, 275),Color.Black,false);
            DS.setIconRectangle(0, 12);
            DS.draw(batch, DS.IIcon, new Vector2(70, 310), false);
            int wood = D.getTown().getRessource(town, 0);
            DS.DrawTexte(batch, wood+"", new Vector2(95,305), Color.Black, false);

        }
		/// <summary>
		/// Draws each live bullet that lies inside the start-end rectangle of SN. Its screen
		/// position is the world position minus the window position, raised 8 pixels, then shifted
		/// and rotated according to its direction, and tinted from its special value.
		/// </summary>
		private void drawBullet(SpriteBatch batch, int SN)
		{
			Bullet bullets = D.getBullet();
			Vector2 screenPos = new Vector2();
			Point start = WM.getStart(SN);
			Point end = WM.getEnd(SN);
			Point pos = WM.getPos(SN);
			for(int i = 0; i < bullets.getNB();i++)
			{
				if(bullets.isAlive(i))
				{
					int dir = bullets.getDir(i);
					DS.setRectangle(DS.IBullet[1]);
					int type=bullets.getType(i);
					Vector2 bulletPos = bullets.getPos(i);
					// All four comparisons are strict, so a bullet exactly on the rectangle's edge
					// is not drawn.
					if(bulletPos.X > start.X && bulletPos.Y > start.Y && bulletPos.X < end.X && bulletPos.Y < end.Y)
					{
						screenPos.X = bulletPos.X - pos.X;
						// The 8-pixel lift is applied before the direction offset, so the two add
						// up.
						screenPos.Y = bulletPos.Y - pos.Y - 8;//bullet en plein milieu du deplacement

						float rotationDecalage = getRotationDecalage(dir);
						// Offset and rotation both come from the same dir value; a new direction
						// needs an entry in both getRotationNewPos and getRotationDecalage.
						screenPos = getRotationNewPos(dir, screenPos);

                        int flyMode = D.getBullet().getSpecial(i);
                        // The tint uses the same DS.getConditionColor lookup that
                        // drawMenuConditions uses for its condition rows.
                        Color c = DS.getConditionColor(flyMode);
						DS.draw(batch, DS.IBullet[type], screenPos, c, 0.6f, rotationDecalage);
					}
				}
			}
		}
		/// <summary>
		/// Shifts the point by a per-direction offset built from G.caseSize.X; dirs 0 to 7 each
		/// have one case and any other dir returns the point unchanged. Vector2 is a struct, so the
		/// changes apply to the local copy and reach the caller only through the return value.
		/// Worked example with caseSize.X of 32: dir 0 adds (8, 6), dir 3 adds 12 to X and dir 4
		/// subtracts 8 from X.
		/// </summary>
		private Vector2 getRotationNewPos(int dir,Vector2 screenPos)
		{

			if(dir == 1)
				screenPos.Y += 12;
			if(dir == 0)
			{
				screenPos.X+=G.caseSize.X/4;
				screenPos.Y += 6;
			}
			if(dir == 3)
				screenPos.X+=(G.caseSize.X/2)-4;
			if(dir == 5)
			{
				screenPos.X += G.caseSize.X/4;
				screenPos.Y -= 6;
			}
			if(dir == 6)
				screenPos.Y += -12;
			if(dir == 7)
			{
				screenPos.X-=G.caseSize.X/4;
				screenPos.Y -= 6;
			}
			if(dir == 4)
				screenPos.X+=-G.caseSize.X/4;
			if(dir == 2)
			{
				screenPos.X-=G.caseSize.X/4;	
				screenPos.Y += 6;
			}
			return screenPos;
		}
		/// <summary>
		/// Maps dir to a multiple of a quarter turn: 6 gives pi/4, 5 pi/2, 3 3pi/4, 0 pi, 1 5pi/4,
		/// 2 3pi/2, 4 7pi/4 and 7 2pi. Any other dir returns 0, which looks the same as dir 7
		/// because 2pi is a full turn.
		/// </summary>
		private float getRotationDecalage(int dir)
		{
			float rotationDecalage = 0;
			if(dir == 6)
				rotationDecalage=(float)Math.PI * 1/4;
			if(dir == 5)
				rotationDecalage=(float)Math.PI * 2/4;
			if(dir == 3)
				rotationDecalage=(float)Math.PI * 3/4;
			if(dir == 0)
				rotationDecalage=(float)Math.PI * 4/4;
			if(dir == 1)
				rotationDecalage=(float)Math.PI * 5/4;
			if(dir == 2)
				rotationDecalage=(float)Math.PI * 6/4;
			if(dir == 4)
				rotationDecalage=(float)Math.PI * 7/4;
			if(dir == 7)
				rotationDecalage=(float)Math.PI * 8/4;
			return rotationDecalage;
		}

        /// <summary>
        /// Draws the background, then the branch for the page of SN reported by the menu. Pages 0,
        /// 1, 2, 3, 4, 6, 7, 9 and 10 have branches; any other page gets only the background and
        /// the back prompt. Every page except 0 ends with text 12 beside an ABXY image at the
        /// bottom right.
        /// </summary>
        internal void DrawMenu(SpriteBatch batch, int SN)
        {
            Menu menu = G.getMenu();


            DS.setRectangle(DS.ILogo[0]);
            DS.draw(batch, DS.IBackGround[D.backGround], Vector2.Zero, Color.White, 1.5f, 0);
            // page is used for the button count on page 0; the branch tests call menu.getPage(SN)
            // again each time.
            int page = menu.getPage(SN);

            if (menu.getPage(SN) == 0)
            {
                DS.setRectangle(DS.IHUD[0]);
                // Buttons form a grid of getButtonNb(page).X columns by .Y rows, 300 pixels apart
                // across and 125 down. The text index is i * 4 + j, so column 1, row 0 reads text
                // 4.
                for (int i = 0; i < menu.getButtonNb(page).X; i++)
                {
                    for (int j = 0; j < menu.getButtonNb(page).Y; j++)
                    {
                        Vector2 pos = new Vector2(i * 300 + 100, 50 + j * 125);
                        DS.draw(batch, DS.IHUD[0], new Vector2(pos.X, pos.Y), Color.White, 1, 0);
                        // The entry under the cursor of SN is drawn in CornflowerBlue and all
                        // others in black; this highlight rule repeats across the menu pages.
                        if (menu.getCurseur(SN).Y == j && menu.getCurseur(SN).X == i)
                            DS.DrawTexte(batch, menu.getTexte(SN, i * 4 + j), new Vector2(pos.X + 20, pos.Y + 10), Color.CornflowerBlue);
                        else
                            DS.DrawTexte(batch, menu.getTexte(SN, i * 4 + j), new Vector2(pos.X + 20, pos.Y + 10), Color.Black);
                    }
                }
                // Cell (1, 1) at (400, 175) is redrawn in priority order: the trial text when
                // G.trial, otherwise the loading text while a load runs, otherwise the no-save
                // text when bigSave is false. If none applies, the grid button drawn there stays.
                if (G.trial)
                {
                    Vector2 pos = new Vector2(400, 175);

                    string texte = D.getTexte().getTexte(125);
                    DS.draw(batch, DS.IHUD[0], new Vector2(pos.X, pos.Y), Color.White, 1, 0);
                    if (menu.getCurseur(SN).Y == 1 && menu.getCurseur(SN).X == 1)
                        DS.DrawTexte(batch, texte, new Vector2(pos.X + 20, pos.Y + 10), Color.CornflowerBlue);
                    else
                        DS.DrawTexte(batch, texte, new Vector2(pos.X + 20, pos.Y + 10), Color.Black);
                }
                else if (G.getSaveManager().isLoading())
                {
                    Vector2 pos = new Vector2(400, 175);

                    string texte = D.getTexte().getTexte(149);// "load";
                    // G.secondes % 4 gives 0 to 3 trailing dots, so the text cycles as the seconds
                    // count rises.
                    for (int i = 0; i < G.secondes % 4; i++)
                        texte += ".";
                    DS.draw(batch, DS.IHUD[0], new Vector2(pos.X, pos.Y), Color.White, 1, 0);
                    if (menu.getCurseur(SN).Y == 1 && menu.getCurseur(SN).X == 1)
                        DS.DrawTexte(batch, texte, new Vector2(pos.X + 20, pos.Y + 10), Color.CornflowerBlue);
                    else
                        DS.DrawTexte(batch, texte, new Vector2(pos.X + 20, pos.Y + 10), Color.Black);
                }
                else if(!G.getSaveManager().bigSave)
                {
                    Vector2 pos = new Vector2(400, 175);
                    string texte = D.getTexte().getTexte(147);// "no save";
                    DS.draw(batch, DS.IHUD[0], new Vector2(pos.X, pos.Y), Color.White, 1, 0);
                    if (menu.getCurseur(SN).Y == 1 && menu.getCurseur(SN).X == 1)
                        DS.DrawTexte(batch, texte, new Vector2(pos.X + 20, pos.Y + 10), Color.CornflowerBlue);
                    else
                        DS.DrawTexte(batch, texte, new Vector2(pos.X + 20, pos.Y + 10), Color.Black);
                }
                // The extra ABXY prompt with text 153 appears only outside trial and when
                // G.isLogged(SN) is true.
                if (!G.trial && G.isLogged(SN))
                {
                    DS.setRectangle(DS.ABXY,2,0);
                    DS.draw(batch, DS.ABXY, new Vector2(120,400), Color.White, 0.75f, 0);
                    string texte = D.getTexte().getTexte(153);
                    DS.DrawTexte(batch, texte, new Vector2(170,400), Color.Black);

                }
                // Text 124 and the IBut image sit at the bottom of page 0 whatever the save state.
                string string1 = D.getTexte().getTexte(124);
                DS.DrawTexte(batch, string1, new Vector2(470, 400), Color.Black);

                DS.setRectangle(DS.IBut, 0, 2, 2, 3);
                DS.draw(batch, DS.IBut, new Vector2(420, 400), Color.White, 1.5f);


            }
            if (menu.getPage(SN) == 1)
            {
                DS.setRectangle(DS.ILogo[0]);
                // Page 1 draws the ILogo[1] frame, the help page chosen by cursor X, and the next
                // prompt.
                DS.draw(batch, DS.ILogo[1], new Vector2(0, 0), Color.White, 1f);
                drawMenuHelp(batch, SN);
                drawNext(batch);
            }
            if (menu.getPage(SN) == 2)
            {
                if (D.isPlaying(SN))
                {
                    // Page 2 changes menu state from inside a draw: if the cursor X of SN is above
                    // D.ennemyCamp it moves back by one each time this page draws, so a cursor 3
                    // steps too far takes 3 draws to settle.
                    if (G.getMenu().getCurseur(SN).X > D.ennemyCamp)
                        G.getMenu().moveCurseurX(SN, -1);
                    DS.setRectangle(DS.IOther[2]);
                    DS.draw(batch, DS.IOther[2], Vector2.Zero, Color.White);

                    // The four player slots go to the corners of the page, (170, 120), (570, 120),
                    // (170, 410) and (570, 410); slots not playing show the IBut image with text 8
                    // instead.
                    for (int i = 0; i < 4; i++)
                    {
                        Vector2 pos = new Vector2(170, 120);
                        if (i == 1)
                            pos = new Vector2(570, 120);
                        if (i == 2)
                            pos = new Vector2(170, 410);
                        if (i == 3)
                            pos = new Vector2(570, 410);
                        if (!D.isPlaying(i))
                        {
                            DS.setRectangle(DS.IBut, 1, 2, 2, 3);
                            DS.draw(batch, DS.IBut, new Vector2(pos.X, pos.Y + 20), Color.White, 1.5f);
                            string str = D.getTexte().getTexte(8);
                            DS.DrawTexte(batch, str, new Vector2(pos.X - 20, pos.Y + 60), Color.Black);
                        }
                        else
                        {
                            string str = D.getTexte().getTexte(76);
                            DS.DrawTexte(batch, str, new Vector2(pos.X - 40, pos.Y - 60), Color.Black);
                            // Each active player's own cursor picks its camp colour (X) and its
                            // head image (Y), so each quadrant follows what that player selected,
                            // not what SN selected.
                            int x = G.getMenu().getCurseur(i).X;
                            Color c = DS.getCampColor(x);
                            str = D.getCampColor(x);
                            DS.DrawTexte(batch, str, new Vector2(pos.X + 70, pos.Y - 60), Color.Black);
                            DS.setRectangle(DS.IPerso[0], 1, 0, 3, 4);
                            DS.draw(batch, DS.IHead[G.getMenu().getCurseur(i).Y], new Vector2(pos.X + 10, pos.Y - 30), Color.White, 2, 0);
                            DS.draw(batch, DS.IPerso[0], new Vector2(pos.X + 10, pos.Y - 30), Color.White, 2, 0);
                            DS.draw(batch, DS.IPerso[6], new Vector2(pos.X + 10, pos.Y - 30), c, 2, 0);

                            DS.setIconRectangle(11, 13);
                            DS.draw(batch, DS.IIcon, new Vector2(pos.X - 35, pos.Y), Color.White, 2, 0);
                            DS.setIconRectangle(12, 13);
                            DS.draw(batch, DS.IIcon, new Vector2(pos.X + 85, pos.Y), Color.White, 2, 0);
                            DS.setIconRectangle(10, 13);
                            DS.draw(batch, DS.IIcon, new Vector2(pos.X + 18, pos.Y + 70), Color.White, 2, 0);
                        }
                    }
                    DS.setRectangle(DS.ABXY, 0, 0);
                    DS.draw(batch, DS.ABXY, new Vector2(350, 275), Color.White, 0.75f, 0);
                    string texte = D.getTexte().getTexte(146);
                    DS.DrawTexte(batch, texte, new Vector2(390, 275), Color.Black);


                }
                else
                {
                    // When SN itself is not playing, page 2 shows only the IBut image and text 8
                    // near the bottom.
                    DS.setRectangle(DS.IBut, 1, 2, 2, 3);
                    DS.draw(batch, DS.IBut, new Vector2(380, 525), Color.White, 1.5f);
                    string str = D.getTexte().getTexte(8);
                    DS.DrawTexte(batch, str, new Vector2(430, 520), Color.Black,1f);
                }
            }
            if (menu.getPage(SN) == 3)
            {
                string str = "";
                string str2 = "";
                // Two rows 100 pixels apart. Row 0 pairs text 91 with 92 + world X, and row 1
                // pairs text 95 with 96 + world Y. Example: a world X of 2 shows texts 91 and 94.
                for (int pt = 0; pt < 2; pt++)
                {

                    Vector2 pos = new Vector2(250, 100+pt*100);
                    DS.setRectangle(DS.IHUD[0]);
                    DS.draw(batch, DS.IHUD[0], new Vector2(pos.X, pos.Y), Color.White, 1, 0);

                    Color c = Color.Black;
                    if (menu.getCurseur(SN).Y == pt)
                        c = Color.CornflowerBlue;
               

                    str = D.getTexte().getTexte(91 + pt * 4);
                    if(pt == 0)
                        str2 = D.getTexte().getTexte(92 + pt * 4 + D.getWorld().X);
                    else
                        str2 = D.getTexte().getTexte(92 + pt * 4 + D.getWorld().Y);
                    DS.DrawTexte(batch, str + " " + str2, new Vector2(pos.X + 10, pos.Y + 10), c);
                }
            }
			if(menu.getPage(SN) == 4)
			{
				drawMenuOptions(batch,SN);
			}
            if (menu.getPage(SN) == 6)
            {
                drawMitevelPub(batch, SN);
                drawNext(batch);
            }

            if (menu.getPage(SN) == 7)
            {
                DS.setRectangle(DS.IOther[2]);
                DS.draw(batch, DS.IOther[2], Vector2.Zero, Color.White, 1);
                DS.setRectangle(DS.IBut, 0, 2, 2, 3);
                DS.draw(batch, DS.IBut, new Vector2(440, 525), Color.White, 1.5f);
                string str = D.getTexte().getTexte(124);
                DS.DrawTexte(batch, str, new Vector2(490, 520), Color.Black,1f);
                for (int i = 0; i < 6; i++)
                {
                    // Page 7 repeats the six-line layout of the dialogue box for D.dialogue[0], 30
                    // pixels apart from y 200.
                    str = D.getTexte().getDialogue(D.dialogue[0], i);
                    DS.DrawTexte(batch, str, new Vector2(100, 200 + i * 30), Color.Black,0.75f);
                }

            }
            if (menu.getPage(SN) == 9)
            {
                drawAwards(batch, SN);
            }
            if (menu.getPage(SN) == 10)
            {
                drawMenuPause(batch, SN);
            }
            // Every page except 0 gets this back prompt, drawn after the page content so it stays
            // on top.
            if (menu.getPage(SN) != 0)
            {
                string str = D.getTexte().getTexte(12);
                DS.DrawTexte(batch, str, new Vector2(640, 520), Color.Black, 1f);

                DS.setRectangle(DS.ABXY, 1, 0);
                DS.draw(batch, DS.ABXY, new Vector2(600, 520), Color.White, 0.75f, 0);
            }
        }

        /// <summary>
        /// A grid of 4 difficulties by 5 conditions. The label index is 126 + cond + dif * 5, so
        /// dif 1, cond 2 reads text 133. The medal icon, selected once before the loops, is drawn
        /// 75 pixels above and 25 right of its label only when the save manager reports that medal.
        /// </summary>
        private void drawAwards(SpriteBatch batch, int SN)
        {
            DS.setRectangle(DS.ILogo[0]);
            DS.draw(batch, DS.ILogo[1], Vector2.Zero);
            DS.setRectangle(DS.IIcon, 14, 3, 16, 16);
            for (int dif = 0; dif < 4; dif++)
            {
                for (int cond = 0; cond < 5; cond++)
                {
                    string text = D.getTexte().getTexte(126  + cond + dif * 5);
                    DS.DrawTexte(batch, text, new Vector2(70 + 140 * cond, 150 + 100 * dif), Color.Black, 0.5f);
                    if(G.getSaveManager().getMedal(dif,cond))
                        DS.draw(batch, DS.IIcon, new Vector2(95 + 140 * cond, 75 + 100 * dif), Color.White, 3f);
                }
            }
        }

		/// <summary>
		/// Rows are 100 pixels apart from y 100, with the cursor row highlighted. The stored music
		/// and sound values are multiplied by 10 and shown as percentages beside the first two
		/// rows, so a stored 7 reads 70%; the third row shows text 52.
		/// </summary>
		private void drawMenuOptions(SpriteBatch batch, int SN)
		{
            Menu menu = G.getMenu();
		    int page = menu.getPage(SN);
            DS.setRectangle(DS.IHUD[0]);
            for (int i = 0; i < menu.getButtonNb(page).Y; i++)
			{
				Vector2 pos = new Vector2(250, 100 + i * 100);
                DS.draw(batch, DS.IHUD[0], new Vector2(pos.X, pos.Y), Color.White,1.25f, 0);
				if(menu.getCurseur(SN).Y == i)
                    DS.DrawTexte(batch, menu.getTexte(SN, i), new Vector2(pos.X + 10, pos.Y + 20), Color.CornflowerBlue, 0.8f);
				else
                    DS.DrawTexte(batch, menu.getTexte(SN, i), new Vector2(pos.X + 10, pos.Y + 20), Color.Black, 0.8f);
			}

            int sound = G.getSaveManager().getMusic() * 10; 
            DS.DrawTexte(batch,sound+"%", new Vector2(400, 115), Color.Black);
            int fxSound = G.getSaveManager().getSound() * 10;
            DS.DrawTexte(batch, fxSound + "%", new Vector2(400, 215), Color.Black);

            string str = D.getTexte().getTexte(52);
            DS.DrawTexte(batch, str, new Vector2(400, 315), Color.Black);
        }
        /// <summary>
        /// Cursor X picks one of five help pages, 0 to 4; any other X draws none of them, leaving
        /// the frame and the next prompt only.
        /// </summary>
        private void drawMenuHelp(SpriteBatch batch,int SN)
        {
            Menu menu = G.getMenu();
            if (menu.getCurseur(SN).X == 0) //batiment
                drawMenuBuilding(batch,SN);
            if (menu.getCurseur(SN).X == 1) //job
                drawMenuJob(batch, SN);
            if (menu.getCurseur(SN).X == 2) //interaction
                drawMenuInteraction(batch,SN);
            if (menu.getCurseur(SN).X == 3) //monster
                drawMenuMonster(batch,SN);
            if (menu.getCurseur(SN).X == 4) //condition
                drawMenuConditions(batch,SN);
        }

        /// <summary>
        /// Four rows by five columns of sprites. The sprite index is 16 + j * 4 + i, so row 2,
        /// column 3 uses IPerso[30], and the indices used run from 16 to 35.
        /// </summary>
        private void drawMenuMonster(SpriteBatch batch,int SN)
        {
            string str = D.getTexte().getTexte(86);
            DS.DrawTexte(batch, str, new Vector2(300, 60), Color.Black, 1.5f);
            for (int i = 0; i < 4; i++)
            {
                Vector2 pos2 = new Vector2(150,150+100*i);
                str = D.getTexte().getTexte(87 + i);
                DS.DrawTexte(batch,str, new Vector2(100,pos2.Y-20), Color.Black,0.6f);

                for (int j = 0; j < 5; j++)
                {
                    Vector2 pos = new Vector2(150 + j * 100, 150 + 100 * i);
                    DS.setRectangle(DS.IPerso[16 + j * 4 + i], 1, 0, 3, 4);
                    DS.draw(batch, DS.IPerso[16 + j * 4 + i], pos, Color.White, 1, 0);
                }
            }
        }

        /// <summary>
        /// Shows the camp under the cursor of SN: its colour, a preview figure, population over
        /// maximum, food and wood. The cursor X is pulled back by one per draw while above 7, which
        /// keeps x in range for the camp lookups below.
        /// </summary>
        private void drawMenuTeam(SpriteBatch batch, int SN)
        {
            if (G.getMenu().getCurseur(SN).X > 7)
                G.getMenu().moveCurseurX(SN, -1);
            
            Vector2 pos = new Vector2(430, 180);
            string str = D.getTexte().getTexte(76);
            DS.DrawTexte(batch, str, new Vector2(pos.X - 40, pos.Y - 60), Color.Black);
            int x = G.getMenu().getCurseur(SN).X;
            Color c = DS.getCampColor(x);
            str = D.getCampColor(x);
            DS.DrawTexte(batch, str, new Vector2(pos.X + 70, pos.Y - 60), Color.Black);
            DS.setRectangle(DS.IPerso[0], 1, 0, 3, 4);
            DS.draw(batch, DS.IHead[0], new Vector2(pos.X + 10, pos.Y - 30), Color.White, 2, 0);
            DS.draw(batch, DS.IPerso[0], new Vector2(pos.X + 10, pos.Y - 30), Color.White, 2, 0);
            DS.draw(batch, DS.IPerso[6], new Vector2(pos.X + 10, pos.Y - 30), c, 2, 0);

            DS.setIconRectangle(11, 13);
            DS.draw(batch, DS.IIcon, new Vector2(pos.X - 35, pos.Y), Color.White, 2, 0);
            DS.setIconRectangle(12, 13);
            DS.draw(batch, DS.IIcon, new Vector2(pos.X + 85, pos.Y), Color.White, 2, 0);

            pos = new Vector2(420, 250);

			DS.setIconRectangle(9, 8);
            DS.draw(batch, DS.IIcon, new Vector2(pos.X, pos.Y), Color.White, 2, 0);
            int pp = D.getTown().getCampPopulation(x);
            int mpp = D.getTown().getMaxCampPopulation(x);
			DS.DrawTexte(batch,pp+"\\"+mpp,new Vector2(pos.X + 50,pos.Y + 5),Color.Black);
            int camp = D.getPerso().getCamp(SN);
            // The prompt with text 71 appears only when x is a camp other than the one SN belongs
            // to and that camp's population is not 0.
            if(x != camp && pp != 0)
            {
                pos = new Vector2(400, 410);
                DS.setRectangle(DS.ABXY, 0, 0);
                DS.draw(batch, DS.ABXY, new Vector2(pos.X, pos.Y), Color.White, 1, 0);
                str = D.getTexte().getTexte(71);
                DS.DrawTexte(batch, str, new Vector2(pos.X + 50, pos.Y + 5), Color.Black);
            }
            pos = new Vector2(420, 305);
            DS.setIconRectangle(9, 10);
            DS.draw(batch, DS.IIcon, new Vector2(pos.X, pos.Y), Color.White, 2, 0);
            // Food and wood read the cursor X again; it equals x here because nothing in between
            // moves it.
            pp = D.getTown().getCampFood(G.getMenu().getCurseur(SN).X);
            DS.DrawTexte(batch, pp+"", new Vector2(pos.X + 50, pos.Y + 5), Color.Black);
            pos = new Vector2(420, 350);
			DS.setIconRectangle(0, 12);
			DS.draw(batch,DS.IIcon, new Vector2(pos.X,pos.Y), Color.White, 2, 0);
            pp = D.getTown().getCampWood(G.getMenu().getCurseur(SN).X);
            DS.DrawTexte(batch, pp+"", new Vector2(pos.X + 50, pos.Y + 5), Color.Black);

        }

		/// <summary>
		/// Lists the page's buttons 70 pixels apart from y 100, then a right-hand panel picked by
		/// cursor Y: 0 statistics, 1 save, 2 team, 3 victory, and any other row an ABXY image with
		/// text 72.
		/// </summary>
		private void drawMenuPause(SpriteBatch batch,int SN)
		{
			Menu menu = G.getMenu();
            string str;
			int page =menu.getPage(SN);

            DS.setRectangle(DS.ILogo[0]);
            DS.draw(batch,DS.ILogo[1],Vector2.Zero);
			for(int i = 0; i < menu.getButtonNb(page).Y;i++)
			{
				Vector2 pos = new Vector2(60,100 + i * 70);
				str = menu.getTexte(SN, i);
				if(menu.getCurseur(SN).Y == i)
                    DS.DrawTexte(batch, str, new Vector2(pos.X + 20, pos.Y + 10), Color.CornflowerBlue);
				else
                    DS.DrawTexte(batch, str, new Vector2(pos.X + 20, pos.Y + 10), Color.Black);
			}
            DS.setRectangle(DS.IBut, 0, 2, 2, 3);
            DS.draw(batch, DS.IBut, new Vector2(440, 525), Color.White, 1.5f);
            str = D.getTexte().getTexte(124);
            DS.DrawTexte(batch, str, new Vector2(490, 520), Color.Black,1f);

			if(menu.getCurseur(SN).Y == 0)
			{
				drawMenuStatistique(batch, SN);
			}
			else if(menu.getCurseur(SN).Y == 1)
			{
                drawMenuSave(batch, SN);
			}
			else if(menu.getCurseur(SN).Y == 2)
			{
                drawMenuTeam(batch, SN);
			}
			else if(menu.getCurseur(SN).Y == 3)
			{
				drawMenuVictory(batch,SN);
			}
			else
			{
                Vector2 pos = new Vector2(450, 280);
                DS.setRectangle(DS.ABXY, 0, 0);
                DS.draw(batch, DS.ABXY, new Vector2(pos.X, pos.Y), Color.White, 1, 0);
				str = D.getTexte().getTexte(72);
				pos = new Vector2(350,240);
				DS.DrawTexte(batch,str, pos, Color.Black,1);
            }

            // The join slots are added on top only when G.playerNb is 1.
            if (G.playerNb == 1)
            {
                drawJoin(batch);
            }
		}

        /// <summary>
        /// The summary comes from the save manager, not from live game state: camp name and colour,
        /// a preview figure, and the saved STR, DEX and DEF. It needs a map size X that is not 0
        /// and a camp below 8; trial mode shows text 150 instead. The ABXY prompt with text 75 at
        /// the bottom is drawn in every case.
        /// </summary>
        private void drawMenuSave(SpriteBatch batch, int SN)
        {
            string str;
            Vector2 pos = new Vector2(430, 220);
            Point mapSize = G.getSaveManager().getMapSize();
			int camp = G.getSaveManager().getCamp();
            if (!G.trial)
            {
                if (mapSize.X != 0 && camp < 8)
                {
                    Color c = DS.getCampColor(camp);
                    str = D.getCampColor(camp);
                    DS.DrawTexte(batch, str, new Vector2(pos.X + 20, pos.Y - 60), Color.Black);
                    DS.setRectangle(DS.IPerso[0], 1, 0, 3, 4);
                    DS.draw(batch, DS.IHead[0], new Vector2(pos.X + 10, pos.Y - 30), Color.White, 2, 0);
                    DS.draw(batch, DS.IPerso[0], new Vector2(pos.X + 10, pos.Y - 30), Color.White, 2, 0);
                    DS.draw(batch, DS.IPerso[6], new Vector2(pos.X + 10, pos.Y - 30), c, 2, 0);
                    int str2 = G.getSaveManager().getSTR();
                    int dex = G.getSaveManager().getDEX();
                    int def = G.getSaveManager().getDEF();


                    pos = new Vector2(400, 290);
                    str = D.getTexte().getTexte(13);
                    DS.DrawTexte(batch, str + " : " + str2, pos, Color.Black, 0.75f);
                    pos = new Vector2(400, 320);
                    str = D.getTexte().getTexte(14);
                    DS.DrawTexte(batch, str + " : " + dex, pos, Color.Black, 0.75f);
                    pos = new Vector2(400, 350);
                    str = D.getTexte().getTexte(15);
                    DS.DrawTexte(batch, str + " : " + def, pos, Color.Black, 0.75f);

                    // While a save runs, the animated text with 0 to 3 dots is drawn at (380,
                    // 440).
                    if (G.getSaveManager().isSaving())
                    {
                        pos = new Vector2(400, 175);

                        str = D.getTexte().getTexte(149);// "load";
                        for (int i = 0; i < G.secondes % 4; i++)
                            str += ".";
                        DS.DrawTexte(batch, str, new Vector2(380, 440), Color.Black);
                    }

                }
                else
                {

					str = D.getTexte().getTexte(147);// "no save";
					DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y), Color.Black);

                }
            }
            else
            {
                str = D.getTexte().getTexte(150);
                DS.DrawTexte(batch, str, new Vector2(pos.X, pos.Y), Color.Black);

            }

            pos = new Vector2(400, 390);
            DS.setRectangle(DS.ABXY, 0, 0);
            DS.draw(batch, DS.ABXY, new Vector2(pos.X, pos.Y), Color.White, 1, 0);
            str = D.getTexte().getTexte(75);
            DS.DrawTexte(batch, str, new Vector2(pos.X+50 , pos.Y + 2), Color.Black, 1f);
            
            
        }

        /// <summary>
        /// For each of the four player slots that is not yet playing, draws a small join prompt
        /// (text 148, the IBut image and text 8) at y 60, with slots 150 pixels apart from x 150.
        /// </summary>
        private void drawJoin(SpriteBatch batch)
        {

            for (int i = 0; i < 4; i++)
            {
                Vector2 pos = new Vector2(150, 60);
                if (i == 1)
                    pos = new Vector2(300, 60);
                if (i == 2)
                    pos = new Vector2(450, 60);
                if (i == 3)
                    pos = new Vector2(600, 60);
                if (!D.isPlaying(i))
                {
                    DS.setRectangle(DS.IBut, 1, 2, 2, 3);
                    string str = D.getTexte().getTexte(148);
                    DS.DrawTexte(batch, str, new Vector2(pos.X - 10, pos.Y), Color.Black, 0.5f);
                    DS.draw(batch, DS.IBut, new Vector2(pos.X-10, pos.Y + 20), Color.White, 0.75f);
                    str = D.getTexte().getTexte(8);
                    DS.DrawTexte(batch, str, new Vector2(pos.X + 15, pos.Y + 20), Color.Black, 0.5f);


                }
            }
        }

		/// <summary>
		/// Four conditions, each label turned green when met: allied towns, maxed towns, no scars
		/// together with enough kills, and no enemy towns left. Targets grow with n = world X + 2.
		/// Worked example: world X of 2 gives n 4, so allied needs 4 * 4 * 3 / 4 = 12, maxed needs
		/// 4 and kills need 16; world X of 1 gives 27 / 4 = 6 because of integer division.
		/// </summary>
		private void drawMenuVictory(SpriteBatch batch, int SN)
		{
            int camp = D.getPerso().getCamp(SN);
            int alliedTown = D.getTown().getAlliedTownNb(camp);
            int maxedTown = D.getTown().getMaxedTownNb(camp);
			int scar = D.getTown().getScarNb(camp);
			// The kill count is getKilledBeast(SN, 3), the same counter shown as the fourth figure
			// in the first statistics badge row.
			int killEnnemyTown = D.getTexte().getKilledBeast(SN,3);
			int totalTown = D.getTown().getEnnemyTownNb(camp);
			
			int totalAlliedTownNeeded = (D.getWorld().X+2)*(D.getWorld().X+2)*3/4;
			int totalMaxedTownNeeded = D.getWorld().X+2;
			int totalKill = (D.getWorld().X+2)*(D.getWorld().X+2);

			string str = D.getTexte().getTexte(100);
			DS.DrawTexte(batch,str,new Vector2(300,120),Color.Black);
			Color c = Color.Black;
			if(alliedTown >= totalAlliedTownNeeded)
				c = Color.Green;
			str = D.getTexte().getTexte(101);
			DS.DrawTexte(batch,str, new Vector2(325,175),c,0.75f);
			c = Color.Black;
			if(maxedTown >= totalMaxedTownNeeded)
				c = Color.Green;
			str = D.getTexte().getTexte(103);
			DS.DrawTexte(batch,str, new Vector2(325,250),c,0.75f);
			c = Color.Black;
			if(scar == 0 && killEnnemyTown >= totalKill)
				c = Color.Green;
			str = D.getTexte().getTexte(105);
			DS.DrawTexte(batch,str, new Vector2(325,325),c,0.75f);	
			c = Color.Black;
			if(totalTown==0)
				c = Color.Green;
			str = D.getTexte().getTexte(108);
			DS.DrawTexte(batch,str, new Vector2(325,400),c,0.75f);	

			str = D.getTexte().getTexte(102);
			// Progress lines sit 25 pixels under each label; the third condition gets two lines,
			// at y 350 and 365.
			DS.DrawTexte(batch,alliedTown+"/"+totalAlliedTownNeeded+" "+str, new Vector2(375,200),Color.Black,0.5f);
			str = D.getTexte().getTexte(104);
			DS.DrawTexte(batch,maxedTown+"/"+totalMaxedTownNeeded+" "+str, new Vector2(375,275),Color.Black,0.5f);
			str = D.getTexte().getTexte(106);
			DS.DrawTexte(batch,scar+" "+str, new Vector2(375,350),Color.Black,0.5f);
			str = D.getTexte().getTexte(107);
			DS.DrawTexte(batch,killEnnemyTown+"/"+totalKill+" "+str, new Vector2(375,365),Color.Black,0.5f);
			str = D.getTexte().getTexte(109);
			DS.DrawTexte(batch,totalTown + " "+str, new Vector2(375,425),Color.Black,0.5f);
		}


		/// <summary>
		/// Cursor X selects one of three text layouts over a background and the IOther[2] frame. X
		/// 0 shows texts 19 to 25, X 1 adds IOther[0] with texts 32 to 37 and 38 to 42, and X 2
		/// adds IOther[1] with texts 26 to 31 in yellow. Any other X leaves only the frame and the
		/// next prompt.
		/// </summary>
		private void drawMitevelPub(SpriteBatch batch,int SN)
		{
            Menu menu = G.getMenu();

            DS.setRectangle(DS.ILogo[0]);
            DS.draw(batch, DS.IBackGround[D.backGround], Vector2.Zero, Color.White, 1.5f, 0);
            
            DS.setRectangle(DS.ABXY, 0, 0);
            DS.draw(batch, DS.ABXY, new Vector2(460, 520), Color.White, 0.75f, 0);
            string string1 = D.getTexte().getTexte(10);
            DS.DrawTexte(batch, string1, new Vector2(500, 520), Color.Black);

            DS.setRectangle(DS.IOther[2]);
            DS.draw(batch, DS.IOther[2], Vector2.Zero, Color.White, 1);
            if (menu.getCurseur(SN).X == 0)
            {
                string1 = D.getTexte().getTexte(19);
                DS.DrawTexte(batch, string1, new Vector2(60, 60), Color.Black, 0.9f);
                string1 = D.getTexte().getTexte(20);
                DS.DrawTexte(batch, string1, new Vector2(100, 90), Color.Black, 0.9f);
                string1 = D.getTexte().getTexte(21);
                DS.DrawTexte(batch, string1, new Vector2(60, 130), Color.Black, 0.9f);
                string1 = D.getTexte().getTexte(22);
                DS.DrawTexte(batch, string1, new Vector2(100, 160), Color.Black, 0.9f);

                string1 = D.getTexte().getTexte(23);
                DS.DrawTexte(batch, string1, new Vector2(60, 380), Color.Black, 0.9f);
                string1 = D.getTexte().getTexte(24);
                DS.DrawTexte(batch, string1, new Vector2(100, 410), Color.Black, 0.9f);
                string1 = D.getTexte().getTexte(25);
                DS.DrawTexte(batch, string1, new Vector2(100, 440), Color.Black, 0.9f);
            }
            if (menu.getCurseur(SN).X == 1)
            {
                DS.setRectangle(DS.IOther[0]);
                DS.draw(batch, DS.IOther[0], Vector2.Zero, Color.White, 1);

                for (int i = 0; i < 6; i++)
                {
                    string1 = D.getTexte().getTexte(32+i);
                    DS.DrawTexte(batch, string1, new Vector2(350, 60 + 35 * i), Color.Black, 0.75f);
                }
                for (int i = 0; i < 5; i++)
                {
                    string1 = D.getTexte().getTexte(38 + i);
                    DS.DrawTexte(batch, string1, new Vector2(75, 375 + 35 * i), Color.Black, 0.75f);
                }
            }
            if (menu.getCurseur(SN).X == 2)
            {
                DS.setRectangle(DS.IOther[0]);
                DS.draw(batch, DS.IOther[1], Vector2.Zero, Color.White, 1);

                string1 = D.getTexte().getTexte(26);
                DS.DrawTexte(batch, string1, new Vector2(100, 225), Color.Yellow, 0.75f);
                string1 = D.getTexte().getTexte(27);
                DS.DrawTexte(batch, string1, new Vector2(100, 260), Color.Yellow, 0.75f);
                string1 = D.getTexte().getTexte(28);
                DS.DrawTexte(batch, string1, new Vector2(100, 295), Color.Yellow, 0.75f);

                string1 = D.getTexte().getTexte(29);
                DS.DrawTexte(batch, string1, new Vector2(280, 350), Color.Yellow, 0.75f);
                string1 = D.getTexte().getTexte(30);
                DS.DrawTexte(batch, string1, new Vector2(280, 380), Color.Yellow, 0.75f);
                string1 = D.getTexte().getTexte(31);
                DS.DrawTexte(batch, string1, new Vector2(280, 415), Color.Yellow, 0.75f);
            }
        }
        /// <summary>
        /// Eight rows 40 pixels apart, each a head image tinted by DS.getConditionColor(i) beside
        /// text 44 + i; the same colour lookup tints bullets by their special value.
        /// </summary>
        private void drawMenuConditions(SpriteBatch batch, int SN)
        {
            string str = D.getTexte().getTexte(43);
            DS.DrawTexte(batch, str, new Vector2(300, 60), Color.Black,1.5f);
            for (int i = 0; i < 8; i++)
            {
                Vector2 pos = new Vector2(100, 150 + 40 * i);
                DS.setRectangle(DS.IPerso[0], 0, 0, 3, 4);
                DS.draw(batch, DS.IHead[1], pos, DS.getConditionColor(i), 1.5f);

                str = D.getTexte().getTexte(44 + i);
                DS.DrawTexte(batch, str, new Vector2(150, pos.Y + 10), Color.Black, 0.75f);
            }

        }
        private void drawMenuInteraction(SpriteBatch batch,int SN)
        {
            string str = D.getTexte().getTexte(65);
            DS.DrawTexte(batch, str, new Vector2(300, 60), Color.Black,1.5f);
            // i starts at -1, giving five rows 75 pixels apart from y 150. Row -1 reuses ABXY cell
            // 0 and the other rows use cells 0 to 3. The texts are 66 + i + 1, so they run from 66
            // to 70.
            for (int i = -1; i < 4; i++)
            {
                Vector2 pos = new Vector2(200, 225 + 75 * i);
				if(i == -1)
					DS.setRectangle(DS.ABXY,0,0);
				else
	                DS.setRectangle(DS.ABXY,i,0);
				DS.draw(batch,DS.ABXY,pos);
                str = D.getTexte().getTexte(66 + i+1);
                DS.DrawTexte(batch, str, new Vector2(pos.X+60,pos.Y+10), Color.Black,0.75f);
            }
            // Two extra images with a "+" beside each, at y 150 and 195, are drawn after the
            // button rows.
            DS.setDecoRectangle(1, 2);
            DS.draw(batch, DS.IDeco, new Vector2(100, 150), Color.White, 2, 0);
            DS.DrawTexte(batch, "+", new Vector2(160, 135), Color.Black, 2);
            
            DS.setRectangle(DS.IBag,0,3,3,4);
            DS.draw(batch, DS.IBag, new Vector2(100, 195), Color.White, 2, 0);
            DS.DrawTexte(batch, "+", new Vector2(160, 210), Color.Black, 2);
        }
        /// <summary>
        /// Six rows 65 pixels apart from y 125, each the head image over IPerso[i] for i 0 to 5,
        /// beside texts 59 to 64.
        /// </summary>
        private void drawMenuJob(SpriteBatch batch,int SN)
        {
            string str = D.getTexte().getTexte(54);
            DS.DrawTexte(batch, str, new Vector2(300, 60), Color.Black,1.5f);
            for (int i = 0; i < 6; i++)
            {
				DS.setRectangle(DS.IPerso[i],1,0,3,4);
                Vector2 pos = new Vector2(100, 125 + 65 * i);
                DS.draw(batch, DS.IHead[0], pos, Color.White, 1.5f, 0);
                DS.draw(batch, DS.IPerso[i], pos, Color.White, 1.5f, 0);
                str = D.getTexte().getTexte(59+i);
                DS.DrawTexte(batch, str, new Vector2(150, pos.Y + 20), Color.Black,0.65f);

            }
        }
        /// <summary>
        /// Shows a 3 by 3 block of deco tiles with arguments (5 + i, j) in 32-pixel steps, then
        /// three 2 by 2 blocks from arguments 3 to 4 and rows 0-1, 2-3 and 4-5, then the farm
        /// image. Each block has a text beside it: 55, 56, 57, 58, and 99 for the farm.
        /// </summary>
        private void drawMenuBuilding(SpriteBatch batch,int SN)
        {
            string str = D.getTexte().getTexte(53);
            DS.DrawTexte(batch, str, new Vector2(300, 60), Color.Black,1.5f);

            Vector2 pos = new Vector2();
            for (int i = 0; i < 3; i++)
            {
                for(int j=0;j<3;j++)
                {
                    DS.setDecoRectangle(5+i, j);
                    pos = new Vector2(100+32*i,150+32*j);
                    DS.draw(batch, DS.IDeco, pos);
                }
            }
            str = D.getTexte().getTexte(55);
            DS.DrawTexte(batch, str, new Vector2(200, 185), Color.Black,0.75f);

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    DS.setDecoRectangle(3+i, j);
                    pos = new Vector2(116 + 32 * i, 250 + 32 * j);
                    DS.draw(batch, DS.IDeco, pos);
                }
            }
            str = D.getTexte().getTexte(56);
            DS.DrawTexte(batch, str, new Vector2(200, 260), Color.Black, 0.75f);
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    DS.setDecoRectangle(3 + i, 2+j);
                    pos = new Vector2(116 + 32 * i, 325 + 32 * j);
                    DS.draw(batch, DS.IDeco, pos);
                }
            }
            str = D.getTexte().getTexte(57);
            DS.DrawTexte(batch, str, new Vector2(200, 345), Color.Black, 0.75f);

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    DS.setDecoRectangle(3 + i, 4 + j);
                    pos = new Vector2(116 + 32 * i, 400 + 32 * j);
                    DS.draw(batch, DS.IDeco, pos);
                }
            }
			str = D.getTexte().getTexte(58);
			DS.DrawTexte(batch, str, new Vector2(200,420),Color.Black,0.75f);

			DS.setRectangle(DS.IFarm);
			pos = new Vector2(132,481);
			DS.draw(batch,DS.IFarm,pos);
			str = D.getTexte().getTexte(99);
			DS.DrawTexte(batch, str, new Vector2(200,480),Color.Black,0.75f);

        }

        /// <summary>
        /// The same next prompt (ABXY cell 0 with text 10 at the bottom) is shared by pages 1 and
        /// 6.
        /// </summary>
        private void drawNext(SpriteBatch batch)
        {
            DS.setRectangle(DS.ABXY, 0, 0);
            DS.draw(batch, DS.ABXY, new Vector2(460, 520), Color.White, 0.75f, 0);
            string string1 = D.getTexte().getTexte(10);
            DS.DrawTexte(batch, string1, new Vector2(500, 520), Color.Black);
        }

		/// <summary>
		/// Three phases by G.secondes: below 3 only the first logo image, from 3 to below 6 the
		/// background with the game name in a box, and from 6 on the same plus the two ICountry
		/// images. The image at the cursor X of SN is drawn white and the other grey.
		/// </summary>
		internal void DrawLogo(SpriteBatch batch, int SN)
        {
            if (G.secondes < 3)
            {
                drawMitevelLogo(batch,SN);
                return;
            }
            else
            {
                if (G.secondes < 6) //logo
                {
                    DS.setRectangle(DS.ILogo[1]);
                    DS.draw(batch, DS.IBackGround[D.backGround], Vector2.Zero, Color.White, 1.5f, 0);


                    DS.setRectangle(DS.IHUD[0]);
                    DS.draw(batch, DS.IHUD[0], new Vector2(200, 450), Color.White, 1.5f, 0);
                    DS.DrawTexte(batch, G.gameName, new Vector2(240, 455), Color.Black, 2);
                }
                else
                {
                    DS.setRectangle(DS.ILogo[1]);
                    DS.draw(batch, DS.IBackGround[D.backGround], Vector2.Zero, Color.White, 1.5f, 0);

                    DS.setRectangle(DS.IHUD[0]);
                    DS.draw(batch, DS.IHUD[0], new Vector2(200, 450), Color.White, 1.5f, 0);
                    DS.DrawTexte(batch, G.gameName, new Vector2(240, 455), Color.Black, 2);
                    DS.setRectangle(DS.ICountry[0]);
                    for (int i = 0; i < 2; i++)
                    {
                        Color c = Color.Gray;
                        if (i == G.getMenu().getCurseur(SN).X)
                            c = Color.White;
                        DS.draw(batch, DS.ICountry[i], new Vector2(200 + i * 200, 200), c, 1, 0);

                    }
                }
            }
        }
        internal void drawMitevelLogo(SpriteBatch batch,int SN)
        {
            DS.setRectangle(DS.ILogo[0]);
            DS.draw(batch, DS.ILogo[0], Vector2.Zero, false);
        }
        /// <summary>
        /// Shows the six lines of dialogue 30 with two prompts: text 151 on the left beside ABXY
        /// cell 0, and text 124 on the right beside cell 1.
        /// </summary>
        internal void drawBuyScreen(SpriteBatch batch)
        {

            DS.setRectangle(DS.IOther[2]);
            DS.draw(batch, DS.IOther[2], Vector2.Zero);

            DS.setRectangle(DS.ABXY, 0, 0);
            DS.draw(batch, DS.ABXY, new Vector2(320, 520), Color.White, 0.75f, 0);
            string string1 = D.getTexte().getTexte(151);
            DS.DrawTexte(batch, string1, new Vector2(170, 520), Color.Black, 1f);

            for (int i = 0; i < 6; i++)
            {
                string1 = D.getTexte().getDialogue(30, i);
                DS.DrawTexte(batch, string1, new Vector2(100, 200 + i*30), Color.Black, 0.75f);
            }

            DS.setRectangle(DS.ABXY, 1, 0);
            DS.draw(batch, DS.ABXY, new Vector2(720, 520), Color.White, 0.75f, 0);

            string1 = D.getTexte().getTexte(124);
            DS.DrawTexte(batch, string1, new Vector2(620, 520), Color.Black, 1f);

        }
		// triggered when the map change, in order to create a new MapTexture and MiniMapTexture
		internal void generateMiniMap()
		{
			// Forwards to map.generateMiniMap; drawMiniMap also makes this call by itself whenever
			// DS.IMiniMap is null.
			map.generateMiniMap();
		}
    }
}
