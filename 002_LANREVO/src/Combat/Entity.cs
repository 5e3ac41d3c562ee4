/*
 * Holds a combatant's hit points, level, experience, apple counts and orbs, and resolves attacks
 * between combatants. The constructor counts how many held orbs have each type into an 8-slot
 * status array. attackEntity either spends one apple and passes the attack to the chosen orb, or,
 * when any check fails and a target exists, makes a plain hit for damage equal to the attacker's
 * level and grants 2 xp through gainXp.
 */
using System;

namespace LANREVO.Combat
{
	public class Entity
	{
		
		protected int currentHp;
		protected int maxHp;
		protected bool isDead;

		private int[]apples;
		private Orb[]orbs;
		private int[]status;
		
        private int level;
		private int xp;

		public Entity(int hp, int maxhp, int[]apples, Orb[]orbs, int level, int xp)
		{
			isDead=false;
			currentHp=hp;
			maxHp=maxhp;
			this.apples=apples;
			this.orbs=orbs;
			this.level=level;
			this.xp=xp;
			int numStatus = 8;
			status = new int[numStatus];//there are 8 status types
			for(int i =0;i<orbs.Length;i++)
			{
				if(orbs[i]!=null)
				{
					// Orb types index this array directly, so each non-null orb's Type must be
					// from 0 to 7.
					status[orbs[i].Type]++;
				}
			}
				
		}
		#region property
		public int Life{get{return currentHp;}set{currentHp=value;}}
		public int Level{get{return level;}set{level=value;}}
		public bool IsDead{get{return isDead;}}
		#endregion
		public void takeDamage(int damage)
		{
			currentHp=currentHp-damage;
			// A negative damage heals. The cap keeps that healing from going above maxHp, and
			// isDead is recomputed, so healing back above zero clears it.
			if(currentHp>maxHp){currentHp=maxHp;}
			if(currentHp<=0){isDead=true;}
			else{isDead=false;}
		}
		public bool attackEntity(int apple, int orb, int attack, Entity target)
		{			
			if(orbs[orb]!=null && target!=null && apple>-1 && apple<apples.Length && apples[apple]>0 && attack>-1 && attack<2)
			{
				apples[apple]--;
				orbs[orb].attackEntity(apple, target, attack,this);
				
				return true;
				
			}
			else
			{
				// The fallback hit ignores the apple, orb and attack arguments. For example, a
				// level 3 attacker deals 3 damage and gains 2 xp.
				if(target!=null){
					target.takeDamage(this.level);
					this.gainXp(2);
				}
				else
					Console.WriteLine("Invalid target");
				return false;
			}
		}
		
		public void gainXp(int gained)
		{
			xp=xp+gained;
			// Gains at most one level per call. For example, with level 3, xp 8 and a gain of 2,
			// xp reaches 10 ≥ 9, xp becomes 10-9 = 1 and the level becomes 4.
			if(xp>=level*level)
			{
				xp=xp-level*level;
				level++;//increments by one no matter what
				Console.WriteLine("The character gained a level");
			}
		}
		public void printOrbs()
		{
			for(int i=0;i<orbs.Length;i++)
			{
				if(orbs[i]!=null)
				{
					Console.Write("{0}-",i+1);
					orbs[i].printName();
				}
			}
		}

	}
}
