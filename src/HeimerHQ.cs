/*
 * Headquarters bonus values computed from the main character's modifiers when the object is
 * created.
 */
using UnityEngine;

public class HeimerHQ  {

    // Authority, Military, Rebel, Production 
    public int authorityModifier = 10 + MainCharacterManager._mcm.LdAuthorityMod();
    /// <summary>
    /// Field initializers call MainCharacterManager._mcm, so that instance must exist before any
    /// HeimerHQ is constructed.
    /// </summary>
    public int militaryModifier = MainCharacterManager._mcm.TcMilitaryMod();
    public int rebelliousModifier = -(10 +  MainCharacterManager._mcm.EmRebellionMod());
    public int productionModifier = 5 + MainCharacterManager._mcm.MnHQProduction();

}
