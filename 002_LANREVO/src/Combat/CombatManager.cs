using System;

namespace LANREVO.Combat
{
	class CombatManager
	{
		const int NUMAPPLETYPES = 2;
		private Entity player;
		private Entity[] enemies;
		private int numen;
		private bool failure=false;
		private bool victory=false;
		public CombatManager()
		{
			load();
		}

		/// <summary>
		/// Returns 1 on victory and 0 on defeat. If both flags are set in the same round, victory
		/// takes precedence.
		/// </summary>
		public int runCombat()
		{
			while(!failure && !victory)
			attackRound();
		
			if(victory)
			return 1;
			else
			return 0;
			
		}
		
		private bool load()
		{
			// A last Orb argument of 0 gives a damage attack and anything else gives a heal. The
			// player gets one of each, and the enemy gets only damage.
			Orb[] Applesplz = new Orb[NUMAPPLETYPES];
			Applesplz[0]=new Orb(1, 0, 0,0);
			Applesplz[1]=new Orb(1, 0, 0,1);
			int[] xp = new int[NUMAPPLETYPES];
            xp[0]=100;
			xp[1]=200;
            player = new Entity(100, 100, xp, Applesplz,1, 0);
			Orb[] Applesenemy = new Orb[NUMAPPLETYPES];
			Applesenemy[0]=new Orb(1, 0, 0,0);
			Applesenemy[1]=new Orb(1, 0, 0,0);
			int[] xpenemy = new int[NUMAPPLETYPES];
            xpenemy[0]=100;
			xpenemy[1]=200;
            
			numen =1;
			enemies = new Entity[numen];
			enemies[0]= new Entity(100, 100, xpenemy, Applesenemy,1, 0);
			return true;		
		}

		private void attackRound() // just shows how the attack should go.
		{
			Console.WriteLine("Which orb will you use:");
			int applewhich = 0;
			int attacktype = 0;
			Entity target = enemies[0];
            int whoknows = 0;
			
			player.attackEntity(applewhich, attacktype,whoknows, target);
			clean();
			for(int i=0;i<numen;i++)
			{
			enemies[i].attackEntity(0,0,0,player);
			clean();
			}
			
		}
		
		/// <summary>
		/// Victory is set only when no live enemy remains, so with zero enemies the fight counts as
		/// won. numen shrinks each time a dead enemy is found.
		/// </summary>
		private void clean() // checks for dead enemies and guys.
		{
		    victory = true;
			Console.WriteLine("Monster life:");
			for(int i = 0; i<numen;i++)
			Console.WriteLine("Monster {0}: {1}",i, enemies[i].Life);

			
			Console.WriteLine("Player life:");
			Console.WriteLine("{0}\n\n", player.Life);
			
			if(player.IsDead)
			failure=true;
			
			for(int i=0;i<numen;i++)
			{
                if (enemies[i].IsDead)
                {
                    for (int j = i; j < numen - 1; j++)
                        enemies[j] = enemies[j + 1];
                    numen--;
                    i--;
                }
                else
                    victory = false; 
			}
		}
	}
}
