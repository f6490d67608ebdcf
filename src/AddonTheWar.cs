/*
 * Defines purchasable addons, each with a localized description and a monthly hook, plus a war
 * addon whose EndMonth runs a countdown stored in Game.inst.TheWarElapsed. While the game allows
 * the war, the countdown starts at 4 and drops by one each month. At zero, the combined power of
 * four home fractions is weighed against four times Rumbia's power, the result is stored, and
 * loyalties and Rumbia's power are adjusted.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]
public class AddonClass
{
    public int Id;
    public bool IsPurchased;
    public bool IsActive=false;
    public AddonClass(bool purchased, int id)
    {
        Id = id;
        IsPurchased = purchased;
    }
    public string Description
    {
        get
        {
            // The key is built from Id, so Id 3 looks up "addon_desc_3".
            return L._("addon_desc_"+Id);
        }
    }
    /// <summary>
    /// Empty in the base class, so addons that don't override it do nothing at month end.
    /// </summary>
    public virtual void EndMonth()
    {
       
    }

}

[Serializable]
public class AddonTheWar : AddonClass
{
    public AddonTheWar(bool purchased, int id) : base(purchased, id) { 

    }
    public override void EndMonth()
    {
        base.EndMonth();
        // A value of -2 stops all processing, including the reset to -1 below.
        if (Game.inst.TheWarElapsed == -2) {
            return;
        }
        if (Game.inst.IsTheWarCanStart())
        {
            if (Game.inst.TheWarElapsed == -1)
            {
                // The integer Range excludes its upper bound, so this always starts the countdown
                // at 4.
                Game.inst.TheWarElapsed = UnityEngine.Random.Range(4, 5);
            }
            else { 
                Game.inst.TheWarElapsed--;
            }
            if (Game.inst.TheWarElapsed == 0) {
                var myForce = Game.inst.GetFraction(FractionEnum.Worker).Power + Game.inst.GetFraction(FractionEnum.Army).Power + Game.inst.GetFraction(FractionEnum.Landowner).Power + Game.inst.GetFraction(FractionEnum.FSO).Power;
                Debug.Log($"our power: {myForce}, rumbian power: {Game.inst.GetFraction(FractionEnum.Rumbia).Power * 4}");
                // Strictly greater wins, so a tie loses: home powers 6+5+4+5=20 against Rumbia
                // 5*4=20 gives false.
                Game.inst.IsTheWarWinned = myForce > Game.inst.GetFraction(FractionEnum.Rumbia).Power * 4;
                // These loyalty gains and Rumbia's power loss happen whether the war was won or
                // lost, each clamped by Fraction.
                Game.inst.GetFraction(FractionEnum.Army).ChangeLoyal(1);
                Game.inst.GetFraction(FractionEnum.Worker).ChangeLoyal(1);
                Game.inst.GetFraction(FractionEnum.Landowner).ChangeLoyal(1);
                Game.inst.GetFraction(FractionEnum.FSO).ChangeLoyal(1);
                Game.inst.GetFraction(FractionEnum.Rumbia).ChangePower(-10);
            }
        }
        else
        {
            // Returns to -1 so the next month the war is allowed, a fresh countdown starts.
            Game.inst.TheWarElapsed = -1;
        }
        Debug.Log("war status "+ Game.inst.TheWarElapsed);
    }
}
