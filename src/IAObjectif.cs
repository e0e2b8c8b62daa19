/*
 * Builds each character's route grid. searchObjectif clears the grid and the shared candidate
 * list. setObjectif then picks a kind of target by priority: town errands, fighting or healing,
 * gathering or returning to headquarters, and finally random wandering. The matching setter seeds
 * target cells with value 0 through setPath(int, Point, int), which also records them in the list.
 * setPath(int) then expands outward from the candidate nearest the centre, numbering reachable
 * neighbours until the centre gets a value, and getMapPos and getPathPos convert between map cells
 * and grid cells.
 */
using System;

using Microsoft.Xna.Framework;
using Diplomatie;

namespace Diplomatie
{
    partial class IA
    {

        // search a new path for the perso (limited to the "sight")
        private void searchObjectif(int perso)
        {
            bool found = false;
            resetPath(perso);
            resetList();

            found = setObjectif(perso);

            // When nothing is found the grid stays cleared with its centre at -1, so launch(int)
            // searches again on the next call.
            if (found)
            {
                // A centre value of 0 means the character already stands on a target cell, so no
                // walk is needed and the objective becomes (-2, -1) instead of a next step.
                if (path[perso, sight, sight] != 0)
                {
                    setPath(perso);
                    setDirection(perso);
                }
                else
                {
                    D.getPerso().setObjectif(perso, new Point(-2, -1));
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////
        // select what type of objectif will be set
        ////////////////////////////////////////////////////////////////////////
        private bool setObjectif(int perso)
        {
            bool found = false;

            int type = D.getPerso().getType(perso);

            // Town errands apply only to camps 0 to 7.
            if (D.getPerso().getCamp(perso) != -1 && D.getPerso().getCamp(perso) < 8)
            {
                found = setErrandIA(perso);
            }

            // This assignment replaces any result from setErrandIA, so for types such as 16 and 20
            // the outcome comes from setNoObjectif.
            if (type >= 16 && type % 4 == 0)
            {
                found = setNoObjectif(perso);
            }

            int ressource = D.getPerso().getRessource(perso);
            // Characters without a resource role seed fighting targets. found is or-ed, so every
            // attack adds its targets to the same grid. Attacks with a count of -2 seed nothing,
            // as doAction launches them directly.
            if (found == false && ressource == -1)
            {
                int nbAttack = D.getPerso().getAttackNb(perso);

                for (int attack = 0; attack < nbAttack; attack++)
                {
                    int typeAttack = D.getPerso().getTypeAttack(perso, attack);
                    AttackInfo attackInfo = D.getAttackInfo();

                    int special = attackInfo.getSpecial(typeAttack);
                    if (special == 9)
                    {
                        found |= setObjectifHeal(perso);
                    }
                    else
                    {
                        int val = attackInfo.getAttackNb(typeAttack);
                        bool distance = attackInfo.getDistance(typeAttack);

                        if (val != -2)
                        {
                            if (distance)
                            {
                                found |= setObjectifShoot(perso);
                            }
                            else
                            {
                                found |= setObjectifAttack(perso);
                            }
                        }
                    }
                }
            }

            // Characters with a resource role head for resource cells when empty-handed and for
            // their own headquarters when carrying.
            if (found == false && ressource != -1)
            {
                int carry = D.getPerso().getCarry(perso);
                if (carry == -1)
                {
                    found = setGatherObjectif(perso);
                }
                else
                {
                    found = setQGObjectif(perso);
                }
            }

            // Random wandering is the last resort, and it can also return false.
            if (found == false)
            {
                found = setNoObjectif(perso);
            }

            return found;
        }

        ////////////////////////////////////////////////////////////////////
        // handle the errand of the IA
        ////////////////////////////////////////////////////////////////////
        private bool setErrandIA(int perso)
        {
            // Handles trips between towns for types 4 and 5 and returns true only when it set a
            // route or changed the town objective in a way that counts as a success; other types
            // return false.
            bool found = false;
            int camp = D.getPerso().getCamp(perso);
            int type = D.getPerso().getType(perso);
            int town = D.getPerso().getTown(perso);

            Point pos = D.getPerso().getCasePos(perso);

            // 50 stands for an unknown distance when no town objective is set, and it matches
            // neither 1 nor 2 below.
            int distance = 50;
            int objectifTown = D.getPerso().getObjectifTown(perso);
            int campT = -1;
            if (objectifTown != -1)
            {
                distance = D.getTown().getPath(pos, objectifTown);
                campT = D.getTown().getCamp(objectifTown);
            }

            bool town50 = D.isNearHQ(perso);

            // if villager
            if (type == 4)
            {
                // if objectif town pas home
                if (objectifTown != -1 && objectifTown != town)
                {
                    // if have lots of ressources or town no longer exist
                    if ((town50 && (distance == 1 || distance == 2)) || (campT != -2 && campT != camp))
                    {
                        // deposit it 
                        if (town50 == true)
                        {
                            if (distance == 1 || distance == 2)
                            {
                                if (campT == -2 || campT == camp)
                                {
                                    // Delivery gives 5 units each of resources 0 and 1 to the
                                    // target town, but only when that town is abandoned (camp -2)
                                    // or belongs to the character's camp; an abandoned town is
                                    // rebuilt after the gift.
                                    D.getTown().giveRessource(objectifTown, 0, 5);
                                    D.getTown().giveRessource(objectifTown, 1, 5);
                                    D.getPerso().setCarry(perso, -1);

                                    if (D.getTown().getCamp(objectifTown) == -2)
                                    {
                                        D.getTown().rebuildTown(objectifTown, perso);
                                    }
                                }
                            }
                        }

                        // Whether it delivered or found the target taken by another camp, the
                        // character is now sent home and the call counts as a success.
                        D.getPerso().setObjectifTown(perso, town);
                        found = true;
                        return found;
                    }
                }

                // if dont go to a objectif, go to a new objectif
                if (objectifTown == -1)
                {
                    // A trip costs 4 wood and 4 food from the home town. Example: with 6 wood and
                    // 4 food the trip can start and leaves 2 and 0. The town pays only if a target
                    // town was found and the character carries nothing.
                    int wood = D.getTown().getRessource(town, 0);
                    int food = D.getTown().getRessource(town, 1);

                    if (type == 4)
                    {
                        // ask
                        if (food >= 4 && wood >= 4)
                        {
                            found = setObjectifTown(perso);
                            if (found && type == 4)
                            {
                                if (D.getPerso().getCarry(perso) == -1)
                                {
                                    D.getTown().useRessource(town, 0, 4);
                                    D.getTown().useRessource(town, 1, 4);
                                    D.getPerso().setCarry(perso, 5);

                                    D.getTexte().addMerchant(perso);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Point pCase = D.getPerso().getCasePos(perso);
                    // Near home, at a path distance of 0 to 2, the objective is cleared so a new
                    // trip can be requested later; found stays false in that case. Otherwise the
                    // route toward the objective town is seeded again.
                    int dist = D.getTown().getPath(pCase, objectifTown);

                    // if better go home;
                    if (town == objectifTown && (dist > -1 && dist < 3))
                    {
                        D.getPerso().setObjectifTown(perso, -1);
                    }
                    else
                    {
                        found = setPathTownObjectif(perso, objectifTown);
                    }
                }
            }
            else if (type == 5)
            {
                if (type == 5)
                {
                    // take a ally town in case
                    if (type == 5 && objectifTown != -1 && D.getTown().getCamp(objectifTown) == -2)
                    {
                        D.getPerso().setObjectifTown(perso, town);
                        found = true;

                    }
                    // ask a objectif
                    else if (objectifTown == -1)
                    {
                        int food = D.getTown().getRessource(town, 1);

                        // Setting out requires food of at least twice villagerCost.
                        if (type == 5 && food >= D.villagerCost * 2)
                        {
                            // Example: a villagerCost of 3 would require at least 6 food at home
                            // before a warrior sets out.
                            found = setObjectifTown(perso);

                            if (found == true)
                            {
                                D.getTexte().addWarrior(perso);
                            }
                        }
                    }
                    else
                    {
                        Point pCase = D.getPerso().getCasePos(perso);
                        int dist = D.getTown().getPath(pCase, objectifTown);

                        // if better go home;
                        if (town == objectifTown && (dist > -1 && dist < 5))
                        {
                            D.getPerso().setObjectifTown(perso, -1);
                        }
                        else
                        {
                            found = setPathTownObjectif(perso, objectifTown);
                        }
                    }
                }
            }

            return found;
        }

        // search an ally town around
        private bool setObjectifTown(int perso)
        {
            bool found;

            int type = D.getPerso().getType(perso);
            int town = D.getPerso().getTown(perso);
            int camp = D.getPerso().getCamp(perso);

            // position of village
            Point pCase2 = D.getTown().getPos(town);
            // Town positions are divided by 30 to index the town mini-map; example: a position of
            // (95, 62) becomes cell (3, 2).
            pCase2 = new Point(pCase2.X / 30, pCase2.Y / 30);

            // select a direction
            int random = D.getRandom().Next(4);
            random = D.dirPersoToDirMap(random);
            Point pCase3 = D.getMap().getVoisin(pCase2, random);
            // Mini-map cells at -1 or at world width plus 2 are treated as outside and rejected.
            int max = D.getWorld().X + 2;

            // if other town around
            if (pCase3.X != -1 && pCase3.Y != -1 && pCase3.X != max && pCase3.Y != max && D.getTown().getMiniMap(pCase3) != -1)
            {
                int town2 = D.getTown().getMiniMap(pCase3);
                int camp2 = D.getTown().getCamp(town2);

                // re-conquest town
                if (type == 4)
                {
                    // Type 4 picks towns of its own camp or abandoned ones, other than its home.
                    if (camp == camp2 || camp2 == -2)
                    {
                        if (town != town2)
                        {
                            found = setPathTownObjectif(perso, town2);

                            if (found)
                            {
                                D.getPerso().setObjectifTown(perso, town2);
                            }

                            return found;
                        }
                    }
                }
                // conquest town
                if (type == 5)
                {
                    // Type 5 picks towns of another camp below 8 that are not abandoned.
                    if (camp != camp2 && camp2 < 8 && camp2 != -2)
                    {
                        found = setPathTownObjectif(perso, town2);

                        if (found)
                        {
                            D.getPerso().setObjectifTown(perso, town2);
                        }

                        return found;
                    }
                }
            }

            return false;
        }

        // find a path
        private bool setPathTownObjectif(int perso, int town)
        {
            bool found = false;
            // 50 is a sentinel: if no cell beats it, no target is seeded and the call returns
            // false.
            int distance = 50;
            Point pCase = D.getPerso().getCasePos(perso);

            // sight / 2 is 5, so the scan covers an 11 by 11 square around the character, which
            // always fits inside the 21 by 21 grid.
            for (int x = -sight / 2; x <= sight / 2; x++)
            {
                for (int y = -sight / 2; y <= sight / 2; y++)
                {
                    Point pMap = new Point(pCase.X + x, pCase.Y + y);
                    if (D.getMap().inBorder(pMap))
                    {
                        int dist = D.getTown().getPath(pMap, town);
                        // The first pass finds the smallest town path distance among free cells
                        // without decoration (deco -2). Example: candidate cells at distances 7, 4
                        // and 4 give a minimum of 4.
                        if (dist != -1 && dist < distance)
                        {
                            if (D.getMap().getDeco(pMap) == -2 && D.getMap().isFree(pMap))
                            {
                                distance = dist;
                            }
                        }
                    }
                }
            }

            if (distance != 50)
            {
                for (int x = -sight / 2; x <= sight / 2; x++)
                {
                    for (int y = -sight / 2; y <= sight / 2; y++)
                    {
                        Point pMap = new Point(pCase.X + x, pCase.Y + y);
                        Point pPath = new Point(sight + x, sight + y);

                        if (D.getMap().inBorder(pMap))
                        {
                            int dist = D.getTown().getPath(pMap, town);
                            if (dist == distance)
                            {
                                if (D.getMap().getDeco(pMap) == -2 && D.getMap().isFree(pMap))
                                {
                                    // The second pass seeds every qualifying cell at that minimum
                                    // distance as a target, so in the example both cells at
                                    // distance 4 become value 0.
                                    found |= setPath(perso, pPath, 0);
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        ////////////////////////////////////////////
        // set the objective to the QG
        ////////////////////////////////////////////
        private bool setQGObjectif(int perso)
        {
            bool found = false;
            Point pos = D.getPerso().getCasePos(perso);
            int town = D.getPerso().getTown(perso);

            // The scan covers the full grid, from -sight to +sight around the character.
            for (int x = -sight; x <= sight; x++)
            {
                for (int y = -sight; y <= sight; y++)
                {
                    Point pMap = new Point(pos.X + x, pos.Y + y);

                    if (D.getMap().inBorder(pMap))
                    {
                        int deco = D.getMap().getDeco(pMap);
                        if (D.isQGDeco(deco) && D.getMap().getTown(pMap) == town)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                int dir = D.dirPersoToDirMap(i);

                                Point pCase = D.getMap().getVoisin(pMap, dir);
                                Point pPath = getPathPos(perso, pCase);

                                int decoCase = D.getMap().getDeco(pCase);

                                // if free cell around QG
                                if (pCase.X != -1 && pPath.X != -1 && D.isQGDeco(decoCase) == false && D.getMap().isFree(pCase, perso))
                                {
                                    // Every free, non-headquarters neighbour of a headquarters
                                    // cell of the character's own town becomes a target;
                                    // neighbours beyond the grid edge are dropped by the pPath
                                    // check.
                                    found |= setPath(perso, pPath, 0);
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        private bool setGatherObjectif(int perso)
        {
            bool found = false;
            int town = D.getPerso().getTown(perso);
            Point pTown = D.getTown().getPos(town);
            Point pPerso = D.getPerso().getCasePos(perso);

            Point pHG, pBD;

            // The box is the overlap of the ±sight squares around the character and around the
            // town. Example: character X 20 and town X 15 give 10 to 25. Characters more than 2 *
            // sight apart from the town get an empty box. The box always lies inside the
            // character's grid, so getPathPos stays in range.
            if (pTown.X < pPerso.X)
            {
                pHG.X = pPerso.X - sight;
                pBD.X = pTown.X + sight;
            }
            else
            {
                pHG.X = pTown.X - sight;
                pBD.X = pPerso.X + sight;
            }

            if (pTown.Y < pPerso.Y)
            {
                pHG.Y = pPerso.Y - sight;
                pBD.Y = pTown.Y + sight;
            }
            else
            {
                pHG.Y = pTown.Y - sight;
                pBD.Y = pPerso.Y + sight;
            }

            // The box is clamped to the map, whose last index is mapSize - 1.
            if (pHG.X < 0)
            {
                pHG.X = 0;
            }
            if (pHG.Y < 0)
            {
                pHG.Y = 0;
            }
            if (pBD.X > G.mapSize.X - 1)
            {
                pBD.X = G.mapSize.X - 1;
            }
            if (pBD.Y > G.mapSize.Y - 1)
            {
                pBD.Y = G.mapSize.Y - 1;
            }

            int ressource = D.getPerso().getRessource(perso);
            if (ressource != -1)
            {
                // The upper bounds are exclusive, so the last row and column of the box are not
                // scanned.
                for (int x = pHG.X; x < pBD.X; x++)
                {
                    for (int y = pHG.Y; y < pBD.Y; y++)
                    {
                        Point pCase = new Point(x, y);
                        int deco = D.getMap().getDeco(pCase);
                        int qty = D.getMap().getQuantity(pCase);

                        // Example: with resource 1, deco 9 qualifies (9 % 8 is 1 and 9 / 8 is 1),
                        // but deco 33 does not, since 33 / 8 is 4; the cell must also hold more
                        // than 2.
                        if (deco % 8 == ressource && deco / 8 < 4 && qty > 2)
                        {
                            Point pPath = getPathPos(perso, pCase);
                            found |= setPath(perso, pPath, 0);
                        }
                    }
                }
            }

            return found;
        }

        private bool setNoObjectif(int perso)
        {
            bool found = false;

            Point pCaseMap = D.getPerso().getCasePos(perso);

            if (D.getMap().inBorder(pCaseMap))
            {
                for (int i = 0; i < 4; i++)
                {
                    int dir = D.dirPersoToDirMap(i);

                    Point p2 = D.getMap().getVoisin(pCaseMap, dir);
                    int type = D.getPerso().getType(perso);
                    int town = D.getPerso().getTown(perso);

                    if (D.getMap().isFree(p2))
                    {
                        // pour les chevaliers, méthodes pour limiter les sorties en dehors des murs...
                        if (type > 5 || (type <= 5 && D.getTown().inQGBorder(p2, town)))
                        {
                            Random random = D.getRandom();
                            // Each free neighbour is kept with a one in ten chance, so a call may
                            // seed nothing and return false even with all neighbours free.
                            if (caseAllowed(perso, p2) && random.Next(10) == 0)
                            {
                                Point p3 = getPathPos(perso, p2);

                                if (type >= 16 || D.getMap().inQGArea(perso, p2))
                                {
                                    found |= setPath(perso, p3, 0);
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        private bool setObjectifHeal(int perso)
        {
            bool found = false;
            Point pos = D.getPerso().getCasePos(perso);
            int camp = D.getPerso().getCamp(perso);

            for (int x = -sight; x <= sight; x++)
            {
                for (int y = -sight; y <= sight; y++)
                {
                    Point pMap = new Point(pos.X + x, pos.Y + y);

                    // The character's own cell is excluded, so a healer never targets itself.
                    if (D.getMap().inBorder(pMap) && (x != 0 || y != 0))
                    {
                        int pso2 = D.getMap().getPerso(pMap);
                        if (pso2 != -1 && D.getPerso().getCamp(pso2) == camp)
                        {
                            int special = D.getPerso().getSpecial(pso2).X;
                            int life = (int)D.getPerso().getLife(pso2);
                            int maxLife = D.getPerso().getMaxLife(pso2);

                            // Example: with maxLife 40 the threshold is 35, so an ally at 34 needs
                            // healing and one at 35 does not; allies of special 6 are ignored.
                            if (life < (maxLife * 7) / 8 && special != 6)
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    int dir = D.dirPersoToDirMap(i);

                                    Point pMap2 = D.getMap().getVoisin(pMap, dir);
                                    Point pPath = getPathPos(perso, pMap2);

                                    // Only free cells next to the ally that are not yet seeded
                                    // become targets, and each must lie inside the grid.
                                    if (pMap2.X != -1 && pPath.X != -1 && D.getMap().isFree(pMap2, perso) && path[perso, pPath.X, pPath.Y] == -1)
                                    {
                                        if (caseAllowed(perso, pMap2))
                                        {
                                            int type = D.getPerso().getType(perso);
                                            if (type >= 16 || D.getMap().inQGArea(perso, pMap2))
                                            {
                                                found |= setPath(perso, pPath, 0);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        ////////////////////////////////////////////////////////////////
        // set objectif to attack an enemi
        ////////////////////////////////////////////////////////////////
        private bool setObjectifAttack(int perso)
        {
            bool found = false;
            Point pos = D.getPerso().getCasePos(perso);
            int camp = D.getPerso().getCamp(perso);

            // Enemies are looked for only within ±sight / 2, an 11 by 11 square.
            for (int x = -sight/2; x <= sight / 2; x++)
            {
                for (int y = -sight / 2; y <= sight/ 2; y++)
                {
                    Point pMap = new Point(pos.X + x, pos.Y + y);

                    if (D.getMap().inBorder(pMap))
                    {
                        int pso2 = D.getMap().getPerso(pMap);
                        if (pso2 != -1 && D.getPerso().getCamp(pso2) != camp)
                        {
                            int special = D.getPerso().getSpecial(pso2).X;

                            for (int i = 0; i < 4; i++)
                            {
                                int dir = D.dirPersoToDirMap(i);

                                Point pMap2 = D.getMap().getVoisin(pMap, dir);
                                Point pPath = getPathPos(perso, pMap2);

                                if (pMap2.X != -1 && pPath.X != -1 && D.getMap().isFree(pMap2, perso) && path[perso, pPath.X, pPath.Y] == -1)
                                {
                                    if (caseAllowed(perso, pMap2) == true && special != 6)
                                    {
                                        int type = D.getPerso().getType(perso);
                                        if (type >= 16 || D.getMap().inQGArea(perso, pMap2))
                                        {
                                            found |= setPath(perso, pPath, 0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        private bool setObjectifShoot(int perso)
        {
            bool found = false;
            Point pos = D.getPerso().getCasePos(perso);
            int camp = D.getPerso().getCamp(perso);

            // Ranged targets are looked for within ±5 cells, whatever sight is.
            int lrange = 5;
            for (int x = -lrange; x <= lrange; x++)
            {
                for (int y = -lrange; y <= lrange; y++)
                {
                    Point pMap = new Point(pos.X + x, pos.Y + y);

                    if (D.getMap().inBorder(pMap))
                    {
                        int pso2 = D.getMap().getPerso(pMap);
                        if (pso2 != -1 && D.getPerso().getCamp(pso2) != camp)
                        {
                            int special = D.getPerso().getSpecial(pso2).X;

                            for (int i = 0; i < 4; i++)
                            {
                                int dir = D.dirPersoToDirMap(i);

                                Point pMap2 = D.getMap().getVoisin(pMap, dir);
                                Point pPath = getPathPos(perso, pMap2);

                                if (pPath.X != -1 && special != 6)
                                {
                                    // From each neighbour of an enemy, searchObjectifShoot walks
                                    // further away in the same direction to find firing spots in
                                    // line with it.
                                    found |= searchObjectifShoot(perso, pPath, dir);
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        private bool searchObjectifShoot(int perso, Point pos, int dir)
        {
            bool found = false;
            Point p3 = getMapPos(perso, pos);

            // Firing reach is DEX / 5 + 1; example: DEX 12 gives 3 cells.
            int dex = D.getPerso().getDEX(perso)/5 + 1;

            int distance = D.getMap().getDistance(D.getPerso().getCasePos(perso), p3);

            // A firing spot must be free including decoration, on allowed ground and within reach
            // of the character's current cell; the first cell failing these tests ends the walk.
            if (D.getMap().isFreeWithDeco(p3) && caseAllowed(perso, p3) && distance <= dex)
            {
                int type = D.getPerso().getType(perso);
                if (type >= 16 || D.getMap().inQGArea(perso, p3))
                {
                    // Because of the short-circuit, once a cell is seeded, found is true and the
                    // walk stops there, so each direction seeds at most the nearest accepted spot.
                    found = found || setPath(perso, pos, 0);
                }

                Point pTest = D.getMap().getVoisin(p3, dir);
                Point nextPath = getPathPos(perso, pTest);
                if (pTest.X != -1 && nextPath.X != -1)
                {
                    found = found || searchObjectifShoot(perso, nextPath, dir);
                }
            }

            return found;
        }

        private bool caseAllowed(int perso, Point pos)
        {
            // Only ground type 5 is refused.
            int type2 = D.getMap().getGround(pos).X;
            if (type2 != 5)
            {
                return true;
            }
            return false;
        }

        ////////////////////////////////////////////////////////////////
        // ajoute un point a l'itinéraire du perso
        ////////////////////////////////////////////////////////////////
        private bool setPath(int perso, Point pos, int val)
        {
            // A cell is written when unreached or when the new value is lower. Example: a cell at
            // 3 becomes 1 and is queued again, but an offer of 4 is refused. A false return
            // therefore means the cell already had an equal or better value.
            if (path[perso, pos.X, pos.Y] == -1)
            {
                path[perso, pos.X, pos.Y] = val;
                addList(pos, val);
                return true;
            }
            else
            {
                if (path[perso, pos.X, pos.Y] > val)
                {
                    path[perso, pos.X, pos.Y] = val;
                    addList(pos, val);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void setPath(int perso)
        {
            // Expansion always takes the queued cell closest to the centre by Manhattan distance,
            // so the search grows toward the character.
            int listPos = searchList();
            int type = D.getPerso().getType(perso);
            int camp = D.getPerso().getCamp(perso);

            int k = 0;
            // Each pass gives unreached neighbours the value k + 1, where k counts the passes made
            // so far in this call. It stops once the centre has a value, the list is empty or 100
            // passes have run, in which case the centre may stay -1.
            while (path[perso, sight, sight] == -1 && listPos != -1 && k < 100)
            {
                // donnée de la liste
                Point position = posList[listPos];

                Point pCase = getMapPos(perso, position);

                for (int i = 0; i < 4; i++)
                {
                    int dir = D.dirPersoToDirMap(i);

                    Point p2 = D.getMap().getVoisin(pCase, dir);
                    Point p3 = D.getMap().getAbsoluteVoisin(position, dir, sight);

                    if (p2.X != -1 && p3.X != -1 && path[perso, p3.X, p3.Y] == -1)
                    {
                        // Type 5 uses the camp-aware isFree test, while other types use the plain
                        // one.
                        if ((type != 5 && D.getMap().isFree(p2, perso)) || (type == 5 && D.getMap().isFree(p2, perso, camp)))
                        {
                            setPath(perso, p3, k + 1);
                        }
                    }
                }

                // The expanded cell leaves the list so that searchList moves on to the next
                // nearest candidate.
                deleteFromList(listPos);
                listPos = searchList();

                k++;
            }
        }

        ////////////////////////////////////////////////////////////////
        // return the position in the map by the position in the path
        ////////////////////////////////////////////////////////////////
        private Point getMapPos(int perso, Point posPath)
        {
            Point pos = D.getPerso().getCasePos(perso);
            // Example: a character at (40, 30) with grid cell (12, 8) gives map cell (42, 28);
            // cells outside the map come back as (-1, -1).
            Point p = new Point(pos.X + posPath.X - sight, pos.Y + posPath.Y - sight);

            if (D.getMap().inBorder(p))
            {
                return p;
            }
            return new Point(-1, -1);
        }

        ////////////////////////////////////////////////////////////////
        // return the position in the path by the position in the map
        ////////////////////////////////////////////////////////////////
        private Point getPathPos(int perso, Point posMap)
        {
            Point pos = D.getPerso().getCasePos(perso);
            // This is the inverse of getMapPos: map (42, 28) with the character at (40, 30) gives
            // grid (12, 8); results outside 0 to 2 * sight come back as (-1, -1).
            Point p = new Point(sight + posMap.X - pos.X, sight + posMap.Y - pos.Y);

            if (p.X >= 0 && p.X < sight * 2 + 1 && p.Y >= 0 && p.Y < sight * 2 + 1)
            {
                return p;
            }
            return new Point(-1, -1);
        }

        private void addList(Point pos, int val)
        {
            bool empty = true;
            // A position already in the list is not added a second time, and its stored distance
            // and value stay as they are.
            for (int i = 0; i < listSize; i++)
            {
                if (posList[i].X == pos.X && posList[i].Y == pos.Y)
                {
                    empty = false;
                }
            }

            if (empty)
            {
                int newSize = listSize;
                // The loop keeps the last freed slot found, so with slots 2 and 5 free the entry
                // goes to 5; with none free it is appended and listSize grows.
                for (int i = 0; i < listSize; i++)
                {
                    if (distList[i] == -1)
                    {
                        newSize = i;
                    }
                }

                // The stored distance is the Manhattan distance to the grid centre, which
                // searchList uses to choose the next candidate.
                distList[newSize] = getDistance(pos);
                posList[newSize] = pos;

                valList[newSize] = val;

                if (newSize == listSize)
                {
                    listSize++;
                }
            }
        }

        /////////////////////////////////////////////////////////////////
        // suprime dans la liste
        /////////////////////////////////////////////////////////////////
        private void deleteFromList(int position)
        {
            // Slots are cleared in place so the other indices keep their entries; only empty slots
            // at the end shrink listSize.
            posList[position] = new Point(-1, -1);
            valList[position] = -1;
            distList[position] = -1;

            // raccourcir la liste
            while (listSize > 0 && posList[listSize - 1].X == -1)
            {
                listSize--;
            }
        }

       private void resetList()
        {
            // Clearing from the end lets listSize shrink step by step down to 0.
            for (int i = listSize - 1; i >= 0; i--)
            {
                deleteFromList(i);
            }
        }

       private int searchList()
       {
           // 1000 acts as a sentinel for both the distance and the index; ties go to the lowest
           // index, and an empty list returns -1.
           int dist = 1000;
           int pos = 1000;

           for (int i = 0; i < listSize; i++)
           {
               if (distList[i] != -1)
               {
                   if (distList[i] < dist)
                   {
                       dist = distList[i];
                       pos = i;
                   }
               }
           }

           if (pos != 1000)
           {
               return pos;
           }

           return -1;
       }

        // calcul de la distance
       private int getDistance(Point cible)
        {
            Point p;
            // Example: grid cell (13, 8) with sight 10 gives |10 - 13| + |10 - 8| = 5.
            p.X = sight - cible.X;
            p.Y = sight - cible.Y;

            if (p.X < 0)
            {
                p.X = - p.X;
            }
             if (p.Y < 0)
            {
                p.Y = - p.Y;
            }

            return p.X + p.Y;
        }
    }
}
