/*
 * Holds one modifier on a province statistic, with its source type taken from AccessData.Node, and
 * pushes its amount into that province's running totals. The constructor fixes the province,
 * category and source type. An InitModifier overload then sets the amount and duration and at once
 * calls ApplyEffects, which adds the amount to the province fields picked by category and type.
 * Each turn CheckTurn either counts down a turn-limited modifier and calls RemoveEffects at zero,
 * or shrinks a recoverable one toward zero, moving the province total by the same steps until
 * nothing is left. Every province access goes through GameDataManager._gm.GetProvince(provinceID).
 */
using UnityEngine;

[System.Serializable]
public class ModifierToStatistic
{
    /// <summary>
    /// The id-taking constructor sets this to the same value as provinceID.
    /// </summary>
    public int affectedProvince = 0;
    /// <summary>
    /// Shown text of the modifier, and also a switch: the three governor texts checked in
    /// ApplyEffects and RemoveEffects make both methods return without touching the province.
    /// </summary>
    public string modifierText = "";
    public bool secret;
    /// <summary>
    /// The province that InitModifier, ApplyEffects, RemoveEffects and CheckTurn all read and
    /// write, and the id passed to CheckValidityGuards.
    /// </summary>
    public int provinceID; // this is the id province that has the modifier
    public int category; // is the type of assset that it is (defense, culture, etc)
    public int type; // is something like research, assets, policies, governor, etc
    public int modifierID; // the id of the thing that is modifiying, for example research - wall defense, the id of wall defense
    /// <summary>
    /// Current amount. ApplyEffects adds it to the province totals and RemoveEffects subtracts
    /// whatever it holds at that moment. For recoverable modifiers CheckTurn moves it toward zero
    /// each turn, so it stops matching the starting value.
    /// </summary>
    public int modifier; // is the modifier for the asset (+50% defense, +5 cultur)
    /// <summary>
    /// Both InitModifier overloads give it the same starting value as modifier, and CheckTurn never
    /// changes it, so it keeps the amount from before any recovery.
    /// </summary>
    private int initialModifier;  //serve para saber o modificador do código inicial
    public int proportionalModifier = -1000;
    /// <summary>
    /// CheckTurn branches on this value and RemoveEffects returns early for Permanent. A value
    /// matching neither Permanent nor Turns makes CheckTurn do nothing.
    /// </summary>
    public int durationMode; // 0 for permanent or recoverable, 2 for a number of turns
    /// <summary>
    /// Amount taken off modifier per CheckTurn in Permanent mode; only the four-argument
    /// InitModifier sets it. It works as a magnitude: positive modifiers lose it and negative ones
    /// gain it. At 0, a nonzero modifier never reaches zero and stays registered.
    /// </summary>
    public int recoveryModifier;  // how much the modifier is going to recover every turn
    /// <summary>
    /// The four-argument InitModifier sets this from the sign of modifier, and a starting value of
    /// 0 counts as not positive. CheckTurn uses it to pick the direction of recovery and of the
    /// province-total adjustment.
    /// </summary>
    public bool isPositive;  // is the numbers positive or negatives
    /// <summary>
    /// Turns left in Turns mode. CheckTurn decrements it and removes the modifier once it reaches 0
    /// or below.
    /// </summary>
    public int duration;  // how many turns
    /// <summary>
    /// ApplyEffects sets it to false for gold, wood, stone, iron, food and research and to true for
    /// population. Other categories leave it at its previous value, starting at true.
    /// </summary>
    public bool isPercentage = true;

    /// <summary>
    /// Leaves provinceID, category, type and modifierID at 0, so they have to be set before
    /// InitModifier applies effects to the province at provinceID.
    /// </summary>
    public ModifierToStatistic()
    { }

    /// <summary>
    /// Binds the modifier to a province, a statistic category and a source type from
    /// AccessData.Node. ID identifies the source within that type and defaults to 0.
    /// </summary>
    public ModifierToStatistic(int province, int category, int type, int ID = 0)
    {
        // Both province fields start out naming the same province.
        provinceID = province;
        affectedProvince = province;
        this.type = type;
        this.category = category;
        this.type = type;
        
        // Each listed source type stores ID as modifierID. A type not listed, such as Rebellion,
        // keeps modifierID at its default 0 whatever ID is passed.
        switch (type)
        {
            case ((int)AccessData.Node.Asset):  // same as Event
                modifierID = ID;
                break;
            case ((int)AccessData.Node.Research):
                modifierID = ID;
                break;
            case ((int)AccessData.Node.Policy):  // same as event
                modifierID = ID;
                break;
            case ((int)AccessData.Node.Article):
                modifierID = ID;
                break;
            case ((int)AccessData.Node.Governor):
                modifierID = ID;
                break;
            case ((int)AccessData.Node.Battle):
                modifierID = ID;
                break;
            case ((int)AccessData.Node.Event):
                modifierID = ID;
                break;
        }

    }

    /// <summary>
    /// Short form that sets amount, text and duration mode, then applies the effects at once.
    /// Unlike the four-argument overload, it registers no TimedModifier with the province and
    /// leaves recoveryModifier, duration and isPositive unchanged.
    /// </summary>
    public void InitModifier(int modifier, string text, int durationMode)
    {
        initialModifier = this.modifier = modifier;
        this.modifierText = text;
        this.durationMode = durationMode;

        // Effects land on the province as soon as the modifier is initialised; there is no
        // separate activation step.
        ApplyEffects();
    }

    /// <summary>
    /// Full form in which recoveryData means per-turn recovery in Permanent mode and a turn count
    /// in Turns mode. It also registers a TimedModifier key with the province before applying the
    /// effects.
    /// </summary>
    public void InitModifier(int modifier, string text, int durationMode, int recoveryData)
    {

        initialModifier = this.modifier = modifier;
        this.modifierText = text;
        this.durationMode = durationMode;

        // Any other durationMode leaves recoveryModifier, isPositive and duration untouched, but
        // the modifier is still registered and applied below.
        switch (durationMode)
        {
            case ((int)AccessData.DurationType.Permanent): // 0 , permanent but recoverable
                // Example: modifier 10 with recoveryData 2 steps 8, 6, 4, 2, 0 in CheckTurn and is
                // unregistered on the fifth turn.
                this.recoveryModifier = recoveryData;
                // Example: modifier -10 gives isPositive false, so CheckTurn adds the recovery
                // each turn. A modifier of 0 also gives false.
                if(modifier > 0) 
                {
                    isPositive = true;
                }
                else
                {
                    isPositive = false;
                }
                break;

            case ((int)AccessData.DurationType.Turns):  // 2, a value of turns
                // Example: recoveryData 3 means the third CheckTurn call removes the effects. A
                // value of 0 or less removes them on the first call.
                this.duration = recoveryData;

                break;
        }
        
        // The TimedModifier carries only category, type and modifierID, not this object. When
        // recovery ends, CheckTurn removes the entry by index and the listed modifier by this same
        // triple.
        GameDataManager._gm.GetProvince(provinceID).modifiers.AddTimedModifier(new TimedModifier(category, type, modifierID));
        ApplyEffects();
    }

    /// <summary>
    /// Adds modifier to the province totals chosen by category, and by source type within it. In
    /// the usual pattern, an Asset source also raises the category's Ev flag, an Article source
    /// adds only to the standing xModifier total, and other sources add to both xModifier and
    /// turnXMod. Several categories break this pattern, as noted case by case. A category matching
    /// no case changes nothing.
    /// </summary>
    public void ApplyEffects()
    {
        // These three texts make both ApplyEffects and RemoveEffects return before any change, so
        // such modifiers add nothing here and remove nothing later.
        if (modifierText == "Governor corruption" || modifierText == "Disloyal governor" || modifierText == "Loyal governor")
            return; //hack, but these modifiers should not get applied at this moment


        // Each step looks the province up again through GetProvince rather than holding a
        // reference.
        switch (category)
        {
            // For gold, an Asset source sets goldEv and then still reaches the else branch below,
            // so it adds to both goldModifier and turnGoldMod.
            case ((int) AccessData.ModifierCategory.Gold):
                if(type == (int) AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).goldEv = true;
                }

                // Resource categories are flat amounts, not percentages.
                isPercentage = false;
                // Article sources change only the standing total, so turnGoldMod leaves them out.
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).goldModifier += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).goldModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnGoldMod += modifier;
                }
                break;
            // Wood, stone and iron follow the gold pattern exactly, each with its own fields.
            case ((int)AccessData.ModifierCategory.Wood):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).woodEv = true;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).woodModifier += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).woodModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnWoodMod += modifier;
                }
                break;
            case ((int)AccessData.ModifierCategory.Stone):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).stoneEv = true;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).stoneModifier += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).stoneModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnStoneMod += modifier;
                }
                break;
            case ((int)AccessData.ModifierCategory.Iron):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).ironEv = true;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).ironModifier += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).ironModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnIronMod += modifier;
                }
                break;
            // For attack, the if/else-if chain has three outcomes. Article adds only to
            // attackModifier, Governor adds only to governorAttack, and any other source, Asset
            // included, adds to attackModifier and turnAttMod. isPercentage is not set here.
            case ((int)AccessData.ModifierCategory.Attack):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).attackEv = true;
                }
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).attackModifier += modifier;
                }
                else if (type == (int)AccessData.Node.Governor)
                {
                    GameDataManager._gm.GetProvince(provinceID).governorAttack += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).attackModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnAttMod += modifier;
                }
                // Guard validity is rechecked after any attack change. Defense and authority do
                // the same, and the other categories do not.
                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                break;
            // Defense mirrors attack, with governorDefense taking Governor sources.
            case ((int)AccessData.ModifierCategory.Defense):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).defenseEv = true;
                }
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).defenseModifier += modifier;
                }
                else if (type == (int)AccessData.Node.Governor)
                {
                    GameDataManager._gm.GetProvince(provinceID).governorDefense += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).defenseModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnDefMod += modifier;
                }
                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                break;
            // Espionage differs: Asset is the first link of the else-if chain, so an Asset source
            // only sets espionageEv and adds no value. There is no Article branch, so an Article
            // source adds to turnEspMod as well as espionageModifier.
            case ((int)AccessData.ModifierCategory.Espionage):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).espionageEv = true;
                }
                else if (type == (int)AccessData.Node.Governor)
                {
                    GameDataManager._gm.GetProvince(provinceID).governorEspionage += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).espionageModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnEspMod += modifier;
                }
                break;
            // Authority has no Governor branch, so a Governor source adds to both
            // authorityModifier and turnAuthMod.
            case ((int)AccessData.ModifierCategory.Authority):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).authorityEv = true;
                }
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).authorityModifier += modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).authorityModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnAuthMod += modifier;
                }
                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                break;
            // Rebellious has neither an Article nor a Governor branch.
            case ((int)AccessData.ModifierCategory.Rebellious):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).rebellionEv = true;
                }

                // This is added before the exclusion check, so rebelliousModifier takes every
                // rebellious source, Asset included.
                GameDataManager._gm.GetProvince(provinceID).rebelliousModifier += modifier;
                // The one exclusion from the per-turn total is a Rebellion-type source with
                // modifierID 1, which counts in rebelliousModifier only.
                if(!(type == (int)AccessData.Node.Rebellion && modifierID == 1))
                {
                    GameDataManager._gm.GetProvince(provinceID).turnRebMod += modifier;
                }
                break;
            // Happiness, like espionage, uses if/else, so an Asset source only sets happinessEv
            // and adds nothing. Every other source adds to both happiness totals.
            case ((int)AccessData.ModifierCategory.Happiness):

                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).happinessEv = true;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).happinessModifier += modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnHapMod += modifier;
                }
                
                break;
            
            // Population marks the modifier as a percentage and adds to both totals for every
            // source type, with no Article exception.
            case ((int)AccessData.ModifierCategory.Population):                
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).populationEv = true;
                }
                isPercentage = true;
                GameDataManager._gm.GetProvince(provinceID).populationModifier += modifier;
                GameDataManager._gm.GetProvince(provinceID).turnPopMod += modifier;

                break;
            
            // Food is a flat amount added to both totals for every source type.
            case ((int)AccessData.ModifierCategory.Food):                
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).foodEv = true;
                }

                isPercentage = false;
                GameDataManager._gm.GetProvince(provinceID).turnFooMod += modifier;
                GameDataManager._gm.GetProvince(provinceID).foodModifier += modifier;
                break;
            // Research follows the food pattern.
            case ((int)AccessData.ModifierCategory.Research):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).researchEv = true;
                }

                isPercentage = false;
                GameDataManager._gm.GetProvince(provinceID).turnResMod += modifier;
                GameDataManager._gm.GetProvince(provinceID).researchModifier += modifier;
                break;
        }

    }

    /// <summary>
    /// Undoes ApplyEffects for non-Permanent modifiers by subtracting the current modifier through
    /// the same branches and clearing the Ev flag for Asset sources. Any change to a branch in
    /// ApplyEffects needs the matching change here, or the province totals shift by the difference
    /// each time a modifier expires. Outside Permanent mode, CheckTurn does not alter modifier, so
    /// the amount subtracted equals the amount added.
    /// </summary>
    public void RemoveEffects()
    {
        // These are the same three texts as in ApplyEffects, so modifiers skipped on apply are
        // skipped on removal too.
        if (modifierText == "Governor corruption" || modifierText == "Disloyal governor" || modifierText == "Loyal governor")
            return; //hack, but these modifiers should not get applied at this moment

        // Returning here also leaves the Ev flag of a Permanent Asset modifier set, and
        // CheckTurn's recovery does not clear it either.
        if (durationMode == (int)AccessData.DurationType.Permanent)
        {
            return;  // recoverable modifiers are taken back gradually in CheckTurn
        }

        switch (category)
        {
            // Gold, wood, stone and iron reverse their apply branches one for one: Article sources
            // come off goldModifier only, and others come off both totals.
            case ((int)AccessData.ModifierCategory.Gold):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).goldEv = false;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).goldModifier -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).goldModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnGoldMod -= modifier;
                }
                break;
            case ((int)AccessData.ModifierCategory.Wood):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).woodEv = false;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).woodModifier -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).woodModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnWoodMod -= modifier;
                }
                break;
            case ((int)AccessData.ModifierCategory.Stone):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).stoneEv = false;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).stoneModifier -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).stoneModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnStoneMod -= modifier;
                }
                break;
            case ((int)AccessData.ModifierCategory.Iron):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).ironEv = false;
                }

                isPercentage = false;
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).ironModifier -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).ironModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnIronMod -= modifier;
                }
                break;
            // Attack and defense subtract Governor sources from the governor field and recheck
            // guards after the change, as in ApplyEffects.
            case ((int)AccessData.ModifierCategory.Attack):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).attackEv = false;
                }
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).attackModifier -= modifier;
                }
                else if (type == (int)AccessData.Node.Governor)
                {
                    GameDataManager._gm.GetProvince(provinceID).governorAttack -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).attackModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnAttMod -= modifier;
                }
                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                break;
            case ((int)AccessData.ModifierCategory.Defense):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).defenseEv = false;
                }
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).defenseModifier -= modifier;
                }
                else if (type == (int)AccessData.Node.Governor)
                {
                    GameDataManager._gm.GetProvince(provinceID).governorDefense -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).defenseModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnDefMod -= modifier;
                }
                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                break;
            // As on apply, an Asset espionage source only clears the flag, since it added no
            // value.
            case ((int)AccessData.ModifierCategory.Espionage):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).espionageEv = false;
                }
                else if (type == (int)AccessData.Node.Governor)
                {
                    GameDataManager._gm.GetProvince(provinceID).governorEspionage -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).espionageModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnEspMod -= modifier;
                }
                break;
            case ((int)AccessData.ModifierCategory.Authority):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).authorityEv = false;
                }
                if (type == (int)AccessData.Node.Article)
                {
                    GameDataManager._gm.GetProvince(provinceID).authorityModifier -= modifier;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).authorityModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnAuthMod -= modifier;
                    
                }
                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                break;
            // Rebellious removal subtracts from rebelliousModifier for every source.
            case ((int)AccessData.ModifierCategory.Rebellious):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).rebellionEv = false;
                }

                GameDataManager._gm.GetProvince(provinceID).rebelliousModifier -= modifier;
                // This is the same exclusion as in ApplyEffects, so the Rebellion source with
                // modifierID 1 never touches turnRebMod.
                if (!(type == (int)AccessData.Node.Rebellion && modifierID == 1))
                {
                    GameDataManager._gm.GetProvince(provinceID).turnRebMod -= modifier;
                }
                break;
            // Happiness Asset sources clear the flag only, matching what apply did.
            case ((int)AccessData.ModifierCategory.Happiness):

                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).happinessEv = false;
                }
                else
                {
                    GameDataManager._gm.GetProvince(provinceID).happinessModifier -= modifier;
                    GameDataManager._gm.GetProvince(provinceID).turnHapMod -= modifier;
                }

                break;

            case ((int)AccessData.ModifierCategory.Population):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).populationEv = false;
                }

                isPercentage = false;
                GameDataManager._gm.GetProvince(provinceID).populationModifier -= modifier;
                GameDataManager._gm.GetProvince(provinceID).turnPopMod -= modifier;

                break;

            case ((int) AccessData.ModifierCategory.Food):
                if (type == (int) AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).foodEv = false;
                }

                isPercentage = false;
                GameDataManager._gm.GetProvince(provinceID).turnFooMod -= modifier;
                GameDataManager._gm.GetProvince(provinceID).foodModifier -= modifier;

                break;
            case ((int)AccessData.ModifierCategory.Research):
                if (type == (int)AccessData.Node.Asset)
                {
                    GameDataManager._gm.GetProvince(provinceID).researchEv = false;
                }

                isPercentage = false;
                GameDataManager._gm.GetProvince(provinceID).turnResMod -= modifier;
                GameDataManager._gm.GetProvince(provinceID).researchModifier -= modifier;
                break;

        }
    }

    /// <summary>
    /// Advances the modifier by one turn. Turns mode counts duration down and fully removes the
    /// modifier at zero. Permanent mode is recoverable: modifier moves toward zero by
    /// recoveryModifier, and the province's standing xModifier total moves by the same step, until
    /// the remainder is used up and the modifier is unregistered. indexTimedModifier is handed to
    /// RemovedTimedModifier when recovery ends.
    /// </summary>
    public void CheckTurn(int indexTimedModifier)
    {
        // A durationMode matching neither case leaves everything unchanged.
        switch (durationMode)
        {
            // Recovery touches only the xModifier totals. The turnXMod values, governor fields and
            // Ev flags set by ApplyEffects are left as they are, and a Governor-type attack or
            // defense modifier is recovered from attackModifier or defenseModifier.
            case ((int)AccessData.DurationType.Permanent):   // case recoverable (0)

                // changedRecoverable marks the turn on which modifier reaches or crosses zero, and
                // recover then holds the final partial step.
                bool changedRecoverable = false;
                int recover = 0;

                if (isPositive)
                {
                    // The field itself changes here, so after the last turn it holds 0 or the
                    // overshoot value, not the original amount.
                    modifier -= recoveryModifier;
                    if(modifier < 0)
                    {
                        changedRecoverable = true;
                        // Overshoot case: the step went past zero. Example: modifier 5, recovery 3
                        // takes 3 on the first turn, leaving 2; next turn 2 - 3 = -1, so recover
                        // is -2 and the total drops by the 2 that were left.
                        recover = -(modifier + recoveryModifier);
                    }
                    else if(modifier == 0)
                    {
                        // This is an exact landing on zero, where the last step equals
                        // recoveryModifier. Example: modifier 6 with recovery 3 goes to 3, then 0,
                        // and recover of -3 takes the last 3 off the total.
                        changedRecoverable = true;
                        recover = -recoveryModifier;
                    }
                    else
                    {
                        // Still above zero, so the else branch below subtracts a full
                        // recoveryModifier from the province total.
                        changedRecoverable = false;
                    }
                }
                else
                {
                    // Mirror path for a negative or zero starting modifier, which rises by
                    // recoveryModifier toward zero. Example: a starting modifier of 0 with
                    // recovery 3 goes to 3, giving recover 0, so it is unregistered on the first
                    // turn with no change to the total.
                    modifier += recoveryModifier;
                    if (modifier > 0)
                    {
                        changedRecoverable = true;
                        // Mirror for negative modifiers: recover is what was left, a negative
                        // number, and subtracting it below raises the total.
                        recover = modifier - recoveryModifier;
                    }
                    else if (modifier == 0)
                    {
                        // Example: modifier -6 with recovery 3 rises to -3, then 0. recover is -3,
                        // and subtracting it adds the last 3 back to the total.
                        changedRecoverable = true;
                        recover = -recoveryModifier;
                    }
                    else
                    {
                        changedRecoverable = false;
                    }
                }

                // On the final step the province total moves by the remainder and the modifier is
                // unregistered. Otherwise the total moves by a full recoveryModifier.
                if (changedRecoverable)
                {
                    // remove timed modifier
                    switch (category)
                    {
                        case ((int)AccessData.ModifierCategory.Gold):  // because i want to remove different values
                            // With a positive recoveryModifier, recover is zero or negative in
                            // both paths. The positive path adds it, lowering the total, and the
                            // negative path subtracts it, raising the total, so either way the
                            // total returns toward its value before the modifier.
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).goldModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).goldModifier -= recover;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Wood):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).woodModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).woodModifier -= recover;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Stone):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).stoneModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).stoneModifier -= recover;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Iron):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).ironModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).ironModifier -= recover;
                            }
                            break;
                        // Attack, defense and authority recheck guards after the total moves, as
                        // ApplyEffects does.
                        case ((int)AccessData.ModifierCategory.Attack):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).attackModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).attackModifier -= recover;
                            }
                            ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            break;
                        case ((int)AccessData.ModifierCategory.Defense):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).defenseModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).defenseModifier -= recover;
                            }
                            ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            break;
                        case ((int)AccessData.ModifierCategory.Espionage):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).espionageModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).espionageModifier -= recover;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Authority):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).authorityModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).authorityModifier -= recover;
                            }
                            ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            break;
                        case ((int)AccessData.ModifierCategory.Rebellious):

                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).rebelliousModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).rebelliousModifier -= recover;
                            }

                            break;
                        case ((int)AccessData.ModifierCategory.Happiness):

                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).happinessModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).happinessModifier -= recover;
                            }
                            break;

                        case ((int)AccessData.ModifierCategory.Population):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).populationModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).populationModifier -= recover;
                            }
                            break;
                        case ((int) AccessData.ModifierCategory.Food):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).foodModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).foodModifier -= recover;
                            }

                            break;
                        case ((int)AccessData.ModifierCategory.Research):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).researchModifier += recover;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).researchModifier -= recover;
                            }

                            break;

                    } 
                    
                    // Once recovery is done, the province drops both the TimedModifier entry at
                    // indexTimedModifier and the listed modifier matching category, type and
                    // modifierID.
                    GameDataManager._gm.GetProvince(provinceID).modifiers.RemovedTimedModifier(indexTimedModifier);
                    GameDataManager._gm.GetProvince(provinceID).modifiers.RemoveModifier(category, type, modifierID);

                }
                else
                {
                    // On an intermediate turn the standing total moves by a whole
                    // recoveryModifier, against the sign of the modifier. Example: modifier 5 with
                    // recovery 3 lowers goldModifier by 3 on the first turn, leaving 2 to come off
                    // on the next.
                    switch (category)
                    {
                        case ((int)AccessData.ModifierCategory.Gold):  // because i want to remove different values
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).goldModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).goldModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Wood):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).woodModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).woodModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Stone):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).stoneModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).stoneModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Iron):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).ironModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).ironModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Attack):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).attackModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).attackModifier += recoveryModifier;
                            }
                            ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            break;
                        case ((int)AccessData.ModifierCategory.Defense):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).defenseModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).defenseModifier += recoveryModifier;
                            }
                            ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            break;
                        case ((int)AccessData.ModifierCategory.Espionage):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).espionageModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).espionageModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Authority):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).authorityModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).authorityModifier += recoveryModifier;
                                ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            }
                            ProvinceAccess.pa.CheckValidityGuards(provinceID);
                            break;
                        case ((int)AccessData.ModifierCategory.Rebellious):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).rebelliousModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).rebelliousModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Happiness):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).happinessModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).happinessModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Population):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).populationModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).populationModifier += recoveryModifier;
                            }
                            break;
                        case ((int) AccessData.ModifierCategory.Food):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).foodModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).foodModifier += recoveryModifier;
                            }
                            break;
                        case ((int)AccessData.ModifierCategory.Research):
                            if (isPositive)
                            {
                                GameDataManager._gm.GetProvince(provinceID).researchModifier -= recoveryModifier;
                            }
                            else
                            {
                                GameDataManager._gm.GetProvince(provinceID).researchModifier += recoveryModifier;
                            }
                            break;

                    }
                }
                break;
            // In Turns mode the modifier value never changes, so RemoveEffects subtracts exactly
            // what ApplyEffects added.
            case ((int)AccessData.DurationType.Turns):  // case n turns
                //descount on the turn
                duration--;
                // Example: duration 2 survives the first call at 1 and is removed on the second at
                // 0.
                if (duration <= 0)
                {
                    // Acording to what is the modifier, remove it
                    RemoveEffects();
                    // remove from the list so that the user does not see it
                    GameDataManager._gm.GetProvince(provinceID).RemoveModifier(category, type, modifierID);
                }
                break;

        }
        

    }
}
