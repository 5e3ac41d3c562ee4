/*
 * Runs a scripted fight between a player and a list of enemies until one side is out. The
 * constructor builds both sides from fixed values, each with two orbs and two apple counts.
 * runCombat repeats attack rounds in which the player strikes the first enemy and each enemy
 * strikes back. After every attack, clean prints life totals, drops dead enemies and sets the flag
 * that ends the loop.
 */
using System;

namespace LANREVO.Combat
{
	class CombatManager
	{
		const int NUMAPPLETYPES = 2;
		private Entity player;
		private Entity[] enemies;
		private int numEnemies;
		private bool failure=false;
		private bool victory=false;
		public CombatManager()
		{
			load();
		}

		public int runCombat()
		{
			while(!failure && !victory)
			attackRound();
		
			// Victory is tested first, so if the player and the last enemy die in the same round
			// the result is 1.
			if(victory)
			return 1;
			else
			return 0;
			
		}
		
		private bool load()
		{
			Orb[] playerOrbs = new Orb[NUMAPPLETYPES];
			playerOrbs[0]=new Orb(1, 0, 0,0);
			playerOrbs[1]=new Orb(1, 0, 0,1);
			int[] playerApples = new int[NUMAPPLETYPES];
            playerApples[0]=100;
			playerApples[1]=200;
            player = new Entity(100, 100, playerApples, playerOrbs,1, 0);
			Orb[] enemyOrbs = new Orb[NUMAPPLETYPES];
			enemyOrbs[0]=new Orb(1, 0, 0,0);
			enemyOrbs[1]=new Orb(1, 0, 0,0);
			int[] enemyApples = new int[NUMAPPLETYPES];
            enemyApples[0]=100;
			enemyApples[1]=200;
            
			numEnemies =1;
			enemies = new Entity[numEnemies];
			enemies[0]= new Entity(100, 100, enemyApples, enemyOrbs,1, 0);
			return true;		
		}

		private void attackRound() // just shows how the attack should go.
		{
			Console.WriteLine("Which orb will you use:");
			int apple = 0;
			int orb = 0;
			Entity target = enemies[0];
            int attack = 0;
			
			player.attackEntity(apple, orb,attack, target);
			clean();
			for(int i=0;i<numEnemies;i++)
			{
			enemies[i].attackEntity(0,0,0,player);
			clean();
			}
			
		}
		
		/// <summary>
		/// Victory is set only when no live enemy remains, so with zero enemies the fight counts as
		/// won. numEnemies shrinks each time a dead enemy is found.
		/// </summary>
		private void clean() // checks for dead enemies and guys.
		{
		    victory = true;
			Console.WriteLine("Monster life:");
			for(int i = 0; i<numEnemies;i++)
			Console.WriteLine("Monster {0}: {1}",i, enemies[i].Life);

			
			Console.WriteLine("Player life:");
			Console.WriteLine("{0}\n\n", player.Life);
			
			if(player.IsDead)
			failure=true;
			
			for(int i=0;i<numEnemies;i++)
			{
                if (enemies[i].IsDead)
                {
                    // Later enemies shift down one slot to close the gap, and i steps back so the
                    // enemy moved into slot i is checked next.
                    for (int j = i; j < numEnemies - 1; j++)
                        enemies[j] = enemies[j + 1];
                    numEnemies--;
                    i--;
                }
                else
                    victory = false; 
			}
		}
	}
}
