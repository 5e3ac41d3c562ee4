using System;

namespace LANREVO.Combat
{
public class Orb
{
	const int MAXLEVEL = 10; //Max level of any orb.
	
	protected int level; //Level of the orb.
	private int xp; //Orb XP.
	protected int type; //Type of orb.
    protected attackPtr attack1;

	
	//Should not be called manually.
	//Should only be called by the inventory manager.
	public Orb(int level, int xp, int type, int firstattack)
	{
		// Level must be 1 to MAXLEVEL, and xp 0 to level squared; level 3, for example, allows 0
		// to 9.
		if(level <=0 || level > MAXLEVEL)
			throw new Exception();
		if(xp<0 || xp > level * level)
			throw new Exception();
		
        // 0 selects damage and any other value selects heal.
        if (firstattack == 0)
            attack1 = new attackPtr(damageEntity);
        else
            attack1 = new attackPtr(healEntity);


            this.type = type;
		this.level = level;
		this.xp = xp;
	}
	
	//Returns the orb type.
    public int Type
    {
        get
        {
            return type;
        }
    }
	
	//Level up function.
	public void gainXp(int gained)
	{
		xp += gained;
		
		// At most one level is gained per call, and the remainder carries over. For example, level
		// 3 with xp 8 gaining 2 gives xp 1 at level 4. No level is gained past MAXLEVEL.
		if(xp >= level * level && level < MAXLEVEL)
		{
			xp -= level * level;
			level++;
            System.Console.WriteLine("The orb gained a level");
		}
	}
	
	public bool attackEntity(int apple, Entity target, int attack, Entity parent)
	{
            return attack1(apple, target, parent);
            
	}
	
	public bool damageEntity(int apple, Entity target, Entity parent)
	{
            // An orb at level 1 with a parent at level 1 deals 10.
            target.takeDamage(5*(level+parent.Level));
            gainXp(2); parent.gainXp(2);
            return true;
	}
	
	public bool healEntity(int apple, Entity target, Entity parent)
	{
            // Healing is negative damage, so the same levels restore 20.
            target.takeDamage((-10) * (level + parent.Level));
            gainXp(2); parent.gainXp(2); 
            return true;
	}
	
	//Prints the type of shot this orb has. 
	//Used mainly for debug.
	//Should not be called by functions
	//outside this class.
	public virtual void printName()
	{
		Console.Write(type);
	}
}
}
