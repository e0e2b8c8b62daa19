/*
 * Carries out what a character does at its target and moves it one step along its direction.
 * doAction lets villagers pick up or drop off resources, then tries each of the character's
 * attacks in turn. Each attack goes by its kind to a heal, ranged, melee or direct action. Finally
 * doAction clears the grid and the objective so that launch starts a new search. gotoObjectif
 * moves one step in the current direction; when blocked, it marks the centre cell as reached and
 * turns the character around.
 */
using Microsoft.Xna.Framework;
using Diplomatie;

namespace Diplomatie
{
    partial class IA
    {
        private void doAction(int perso)
        {
            // Types below 4 take part in the gather and deposit cycle; a carry of -1 means empty
            // hands.
            int type = D.getPerso().getType(perso);

            // if villager
            if (type < 4)
            {
                int carryType = D.getPerso().getCarry(perso);

                // if no ressource : gather
                if (carryType == -1)
                {
                    int res = D.getPerso().getRessource(perso);
                    // The character gathers the resource kind bound to its role, and takes it only
                    // when D.getRessource reports that something was collected.
                    bool anim = D.getRessource(perso, res);

                    // if there is a ressource : take
                    if (anim)
                    {
                        D.getPerso().setCarry(perso, res);
                    }
                }

                // if his hand full
                else
                {
                    // if his QG around : deposit it
                    bool deposit = false;
                    Point pCase = D.getPerso().getCasePos(perso);
                    int town = -1;

                    // All four neighbours are checked without stopping, so when several
                    // headquarters cells touch the character, the town of the last one found in
                    // direction order receives the deposit.
                    for (int i = 0; i < 4; i++)
                    {
                        int dirMap = D.dirPersoToDirMap(i);
                        Point p2 = D.getMap().getVoisin(pCase, dirMap);
                        int deco = D.getMap().getDeco(p2);

                        if (D.isQGDeco(deco))
                        {
                            deposit = true;
                            town = D.getMap().getTown(p2);
                        }
                    }

                    if (deposit)
                    {
                        // The town index is carryType - 1, so carried kind 1 is stored as town
                        // resource 0; the hands are emptied and the town is then rebuilt by this
                        // character.
                        D.getTown().addRessource(town, carryType - 1);
                        D.getPerso().setCarry(perso, -1);
                        D.getTown().rebuildTown(town, perso);
                    }
                }
            }

            // parcours les attaque
            int nbAttack = D.getPerso().getAttackNb(perso);
            for (int attack = 0; attack < nbAttack; attack++)
            {
                int typeAttack = D.getPerso().getTypeAttack(perso, attack);
                AttackInfo attackInfo = D.getAttackInfo();

                // Special 9 marks a healing attack. Among the others, a ranged attack is tried
                // first; an attack count of -2 is launched at once with no target check, and all
                // the rest go to melee.
                int special = attackInfo.getSpecial(typeAttack);
                if (special == 9)
                {
                    tryHeal(perso, attack);
                }
                else
                {
                    int val = attackInfo.getAttackNb(typeAttack);
                    bool distance = attackInfo.getDistance(typeAttack);

                    if (distance)
                    {
                        tryShoot(perso, attack);
                    }
                    else if (val == -2)
                    {
                        D.launchAction(perso, attack);
                    }
                    else
                    {
                        tryAttack(perso, attack);
                    }
                }
            }

            // Clearing the grid and the objective after acting makes the next launch(int) call run
            // a fresh search.
            resetPath(perso);
            D.getPerso().setObjectif(perso, new Point(-1, -1));
        }

        /// <summary>
        /// Fires along the row and the column through the character. For each i from sight - 5 to
        /// sight + 4 it checks grid cells (i, sight) and (sight, i), which reach 5 cells left or up
        /// and 4 cells right or down. Every enemy found that is not of special 6 triggers its own
        /// launchAction, so one call can fire several times.
        /// </summary>
        private void tryShoot(int perso, int but)
        {
            int camp = D.getPerso().getCamp(perso);
            Point pTarget;

            for (int i = sight - 5; i < sight + 5; i++)
            {
                // getMapPos returns (-1, -1) for cells outside the map, which the X test below
                // skips.
                pTarget = getMapPos(perso, new Point(i, sight));

                // est dans la map
                if (pTarget.X != -1)
                {
                    // un perso en target
                    int p2 = D.getMap().getPerso(pTarget);
                    if (p2 != -1 && camp != D.getPerso().getCamp(p2))
                    {
                        int special = D.getPerso().getSpecial(p2).X;
                        if (special != 6)
                        {

                            int dirAttack = 0;
                            // On the row, a target left of centre gives direction 1 and one to the
                            // right gives direction 2, matching the steps (-1, 0) and (1, 0) used
                            // by gotoObjectif.
                            if (i < sight)
                            {
                                dirAttack = 1;
                            }
                            if (i > sight)
                            {
                                dirAttack = 2;
                            }
                            D.getPerso().setDirection(perso, dirAttack);
                            D.launchAction(perso, but);
                        }
                    }
                }

                // When i equals sight, both checks land on the character's own cell, and its own
                // camp excludes it.
                pTarget = getMapPos(perso, new Point(sight, i));

                // est dans la map
                if (pTarget.X != -1)
                {
                    // un perso en target
                    int p2 = D.getMap().getPerso(pTarget);
                    if (p2 != -1 && camp != D.getPerso().getCamp(p2))
                    {
                        int special = D.getPerso().getSpecial(p2).X;
                        if (special != 6)
                        {
                            // On the column, above centre gives direction 3 and below gives 0,
                            // matching the steps (0, -1) and (0, 1).
                            int dirAttack = 0;
                            if (i < sight)
                            {
                                dirAttack = 3;
                            }
                            if (i > sight)
                            {
                                dirAttack = 0;
                            }
                            D.getPerso().setDirection(perso, dirAttack);
                            D.launchAction(perso, but);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strikes the first adjacent enemy in direction order 0 to 3; the attack flag limits the
        /// call to a single launchAction even when several enemies touch the character.
        /// </summary>
        private void tryAttack(int perso, int but)
        {
            int camp = D.getPerso().getCamp(perso);

            bool attack = false;
            Point pCase = D.getPerso().getCasePos(perso);
            for (int i = 0; i < 4; i++)
            {
                int dirMap = D.dirPersoToDirMap(i);
                Point pTarget = D.getMap().getVoisin(pCase, dirMap);

                // est dans la map
                if (pTarget.X != -1)
                {
                    // un perso en target
                    int perso2 = D.getMap().getPerso(pTarget);
                    if (perso2 != -1 && D.getPerso().getCamp(perso2) != camp)
                    {
                        if (attack == false)
                        {
                            attack = true;
                            D.getPerso().setDirection(perso, i);
                            D.launchAction(perso, but);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Heals the first adjacent ally, in direction order, whose life is below its maximum; life
        /// is truncated to int before the comparison, and the attack flag allows only one heal per
        /// call.
        /// </summary>
        private void tryHeal(int perso, int but)
        {
            int camp = D.getPerso().getCamp(perso);

            bool attack = false;
            Point pCase = D.getPerso().getCasePos(perso);
            for (int i = 0; i < 4; i++)
            {
                int dirMap = D.dirPersoToDirMap(i);
                Point pTarget = D.getMap().getVoisin(pCase, dirMap);

                // est dans la map
                if (pTarget.X != -1)
                {
                    // un perso en target
                    int perso2 = D.getMap().getPerso(pTarget);
                    if (perso2 != -1 && D.getPerso().getCamp(perso2) == camp)
                    {

                        int life = (int)D.getPerso().getLife(perso2);
                        int maxLife = D.getPerso().getMaxLife(perso2);
                        // Example: an ally with 39.7 life out of 40 counts as 39, so it is healed.
                        if (attack == false && life < maxLife)
                        {
                            attack = true;
                            D.getPerso().setDirection(perso, i);
                            D.launchAction(perso, but);
                        }
                    }
                }
            }
        }


        private void gotoObjectif(int perso)
        {
            bool moved = false;
            int dirPerso = D.getPerso().getDirection(perso);
            if (dirPerso == 0)
            {
                // Direction codes map to steps: 0 is (0, 1), 1 is (-1, 0), 2 is (1, 0) and 3 is
                // (0, -1); any other value leaves moved false and takes the blocked branch.
                moved = D.movePerso(perso, new Point(0, 1));
            }
            if (dirPerso == 1)
            {
                moved = D.movePerso(perso, new Point(-1, 0));
            }
            if (dirPerso == 2)
            {
                moved = D.movePerso(perso, new Point(1, 0));
            }
            if (dirPerso == 3)
            {
                moved = D.movePerso(perso, new Point(0, -1));
            }

            // if movement blocked
            if (moved == false)
            {
                // path en cas bloqué
                path[perso, sight, sight] = 0;

                // The centre was just set to 0, so launch(int) skips the search on its next call;
                // the objective becomes the character's own cell.
                Point pCase = D.getPerso().getCasePos(perso);
                D.getPerso().setObjectif(perso, pCase);

                // Reverses the direction, pairing 0 with 3 and 1 with 2, which are the opposite
                // steps in the table above.
                if (dirPerso == 0)
                {
                    dirPerso = 3;
                }
                else if (dirPerso == 1)
                {
                    dirPerso = 2;
                }
                else if (dirPerso == 2)
                {
                    dirPerso = 1;
                }
                else if (dirPerso == 3)
                {
                    dirPerso = 0;
                }

                D.getPerso().setDirection(perso, dirPerso);
            }
        }
    }
}
