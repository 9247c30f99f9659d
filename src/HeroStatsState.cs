/*
 * Saved progress for one hero's stat items. ToJson writes the int-keyed statStates under the name
 * "statStatesSerialised" with string keys, so reading that JSON back by field name fills
 * statStatesSerialised instead. LoadPostProcessing must then run to link each entry to its shop
 * definition and move it into statStates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using LitJson;
using System;


[System.Serializable]
public class HeroStatsState
{
    public string                         heroId;

    /// <summary>
    /// JSON object keys must be strings, so this int-keyed map is saved through
    /// statStatesSerialised.
    /// </summary>
    public Dictionary<int, ShopItemState> statStates = new Dictionary<int, ShopItemState> ();

    public Dictionary<string, ShopItemState> statStatesSerialised = new Dictionary<string, ShopItemState> ();

    [JsonIgnore]
    public SortedList<int, ShopItemState> sortedStatStates = new SortedList<int, ShopItemState>();   //This is used by the state properly ordered.

    //---------------------------------------------
    public HeroStatsState()
    {}

    //---------------------------------------------
    public void Initialize(HeroStatsDef heroStatsDef)
    {
        // Only the id is taken; stat entries are not created here.
        heroId = heroStatsDef.heroID;
    }

    //-----------------------------------------------------------
    public void ToJson(JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("heroId");
        writer.Write(heroId);

        writer.WritePropertyName("statStatesSerialised");
        writer.WriteObjectStart();
        foreach (var kvp in statStates)
        {
            // The int key is written as text, for example 3 as "3"; LoadPostProcessing turns it
            // back with int.Parse.
            writer.WritePropertyName(kvp.Key.ToString());
            kvp.Value.ToJson(writer);
        }
        writer.WriteObjectEnd();

        writer.WriteObjectEnd();
    }

    //-----------------------------------------------------------
    public void LoadPostProcessing()
    {
        foreach (KeyValuePair<string, ShopItemState> pair in statStatesSerialised)
        {
            HeroStatsDef heroStatsDef;
            Sheets.heroStatsSheet.heroStatsDefs.TryGetValue(heroId, out heroStatsDef);
            if (heroStatsDef != null)
            {
                // The indexer throws if the saved kindStr is not among this hero's stat items.
                var statDef = heroStatsDef.statItemDefs [pair.Value.kindStr];
                pair.Value.Initialize(statDef);
            }

            int index = int.Parse(pair.Key);
            // Entries that end up without a definition, for example when the hero id is unknown,
            // are dropped.
            if (pair.Value.definition != null)
                statStates [index] = pair.Value;
        }
        // Cleared so a repeated call does not process the same entries again.
        statStatesSerialised.Clear();
    }
}
