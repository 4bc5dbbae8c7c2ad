/*
 * Builds a table of AssetClass objects keyed by name from an XML resource. Init creates the table
 * and then parses. Each child of the root element becomes one asset: its name, category, three
 * cost tiers and any number of bonus entries are gathered into locals, then stored in a new
 * AssetClass.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using I2.Loc;

public class AssetsManager : MonoBehaviour {

    public Dictionary<string, AssetClass> assets;

	public void Init()
    {
        assets = new Dictionary<string, AssetClass>();
        LoadXMLAssets();
    }

    public void LoadXMLAssets()
    {
        TextAsset xmlRawFile = (TextAsset)Resources.Load("TacticalMap/DataFiles/Assets");
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlRawFile.text);
        XmlNodeList rootNode = xmlDoc.FirstChild.ChildNodes;

        // name, type and value live outside the asset loop and are never reset per asset. An asset
        // that lacks one of these nodes therefore inherits the previous asset's value.
        string name = "";
        int type = -1;
        int[] gold = new int[3];
        int[] wood = new int[3];
        int[] stone = new int[3];
        int[] iron = new int[3];
        List<KeyValuePairIntInt> bonusToStats;
        int value = 0;
        int id = 0;

        foreach (XmlNode node in rootNode) //Assets
        {
            bonusToStats = new List<KeyValuePairIntInt>();

            XmlNodeList subNodes = node.ChildNodes;
            // Fresh arrays are needed for each asset because InitCosts stores the array
            // references. Reusing the same arrays would make every asset share the costs parsed
            // last.
            gold = new int[3];
            wood = new int[3];
            stone = new int[3];
            iron = new int[3];

            foreach (XmlNode sub in subNodes) //Assets -> 1 item
            {
                switch (sub.Name)
                {
                    case "name":
                        name = sub.InnerText;
                        break;
                    case "category":
                        type = int.Parse(sub.InnerText);
                        break;
                    case "costs1":
                        // Cost text is gold,wood,stone,iron. For example, "100,20,0,5" sets
                        // gold[0]=100, wood[0]=20, stone[0]=0 and iron[0]=5. costs2 and costs3
                        // fill indices 1 and 2 in the same way.
                        string[] g1 = sub.InnerText.Split(',');
                        gold[0] = int.Parse(g1[0]);
                        wood[0] = int.Parse(g1[1]);
                        stone[0] = int.Parse(g1[2]);
                        iron[0] = int.Parse(g1[3]);
                        break;
                    case "costs2":
                        string[] g2 = sub.InnerText.Split(',');
                        gold[1] = int.Parse(g2[0]);
                        wood[1] = int.Parse(g2[1]);
                        stone[1] = int.Parse(g2[2]);
                        iron[1] = int.Parse(g2[3]);
                        break;
                    case "costs3":
                        string[] g3 = sub.InnerText.Split(',');
                        gold[2] = int.Parse(g3[0]);
                        wood[2] = int.Parse(g3[1]);
                        stone[2] = int.Parse(g3[2]);
                        iron[2] = int.Parse(g3[3]);
                        break;
                    case "bonus":
                        XmlNodeList nodeList = sub.ChildNodes;
                        // to resets to -1 for each bonus, but value keeps the last parsed number.
                        // A bonus without a value node therefore repeats the previous value.
                        int to = -1;
                        foreach (XmlNode n in nodeList) //Assets -> 1 item -> bonus -> 2 items
                        {
                            switch (n.Name)
                            {
                                case "to":
                                    to = int.Parse(n.InnerText);
                                    break;
                                case "value":
                                    value = int.Parse(n.InnerText);
                                    break;
                            }
                        }

                        bonusToStats.Add(new KeyValuePairIntInt(to, value));
                        break;
                }
            }
            AssetClass a = new AssetClass(name, type);
            a.InitCosts(gold, wood, stone, iron);
            // IDs follow document order starting at 0, with one step for every asset node.
            a.ID = id;
            id++;
            a.BonusToStats(bonusToStats);
            // Indexer assignment means a repeated name replaces the earlier asset, while the id
            // counter still advances.
            assets[name] = a;
        }
    }
}
