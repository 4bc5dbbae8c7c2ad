/*
 * Builds a pause-time report of the coming wave: icons for the Scouts and Rangers towers, one icon
 * per enemy type, and unit counts for each path type. All wave and path data comes from
 * pathShower. BuildPanel pauses the game, destroys the icons from the previous build and lays out
 * new ones centred in their strips. Hovering links the two views through animators with an
 * isBlinking bool. A path image lights the icons of the units that travel on it, an enemy icon
 * lights the paths it uses, and any pointer exit clears every highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoutsReportPanel : MonoBehaviour {

    /// <summary>
    /// Each path type has an image (the hover target, matched by GameObject name), a count label
    /// and an animator with an isBlinking bool.
    /// </summary>
    public Image groundPath;
    public Text groundPathVar;
    public Animator groundAnimator;
    public Image waterPath;
    public Text waterPathVar;
    public Animator waterAnimator;
    public Image airPath;
    public Text airPathVar;
    public Animator airAnimator;
    public Image sapperPath;
    public Text sapperPathVar;
    public Animator sapperAnimator;
    public Image amphibianPath;
    public Text amphibianPathVar;
    public Animator amphibianAnimator;
    public Image unknownPath;
    public Text unknownPathVar;
    public Animator unknownAnimator;

    public Text waves;

    public Button rePath;

    public Button closeButton;

    public Button infoEnemies;
    public Button infoTowers;

    public Sprite scoutTowerSprite;
    public Sprite rangersTowerSprite;
    public Sprite valBubble;
    public Sprite valField;

    /// <summary>
    /// Holds totalWaveUnits, typesAmounts, amountOfUnitsPerPath, pathTypes and pathIndicesPerType,
    /// and provides RedisplayPaths.
    /// </summary>
    PathsShower pathShower;

    /// <summary>
    /// Copied from MapManager in BuildPanel; AddTowerIcon centres the icons on this count, and the
    /// layout assumes it equals the number of Scouts and Rangers towers listed.
    /// </summary>
    public int numScoutTowers;
    /// <summary>
    /// Number of enemy types in the wave; AddEnemyIcon uses it to centre the icons.
    /// </summary>
    public int numEnemyTypes;
    public RectTransform stPanel;
    public RectTransform eiPanel;

    /// <summary>
    /// Enemy name to the amount of that enemy in the wave; BuildPanel assigns pathShower's
    /// dictionary itself, so both refer to the same object.
    /// </summary>
    public Dictionary<string, int> totalWaveUnits;

    /// <summary>
    /// Enemy name to its icon's animator; BuildPanel rebuilds it on every call.
    /// </summary>
    public Dictionary<string, Animator> unitsAnimators;

    public GameObject enemyIconPrefab;

    /// <summary>
    /// Icon objects created by a build; the next BuildPanel destroys them.
    /// </summary>
    public List<GameObject> oldIcons;

    public EnemyStatisticsUI enemyStatsUIManager;

    public bool open;

    // Use this for initialization
    void Start()
    {

        oldIcons = new List<GameObject>();

        var rectTransformPanel = gameObject.GetComponentsInChildren<RectTransform>();

        // The path images and the repath and close buttons share the hover handlers, which
        // dispatch on the hovered object's tag and name.
        MouserPointerHandler.mph.AddMouseTracker(groundPath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(waterPath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(airPath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(sapperPath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(amphibianPath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(unknownPath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(rePath.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );

        closeButton.onClick.AddListener(() => { ClosePanel(); });
        rePath.onClick.AddListener(() => { Repath(); });

        // Gives the panel a fixed world position, then hides it until BuildPanel runs.
        transform.GetComponent<RectTransform>().position = new Vector3(0.0f, 4.0f, 0.0f);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes the pause taken in BuildPanel.
    /// </summary>
    public void ClosePanel()
    {
        open = false;
        SpeedManager._sm.SystemUnpause();
        gameObject.SetActive(false);
    }

    public void BuildPanel()
    {
        // The game stays paused while the report is open.
        SpeedManager._sm.SystemPause();
        numScoutTowers = MapManager.mm.scoutTowersInMap;

        Debug.Log(numScoutTowers);
        // With no scout towers the repath button is disabled and tinted red; its tooltip then
        // explains why.
        if (numScoutTowers <= 0)
        {
            rePath.enabled = false;
            rePath.image.color = Color.red;
        }
        else
        {
            rePath.enabled = true;
            rePath.image.color = Color.white;
        }
        numEnemyTypes = pathShower.totalWaveUnits.Count;
        totalWaveUnits = pathShower.totalWaveUnits;
        // A fresh dictionary each build, because AddEnemyIcon uses Add, which throws on a name
        // that is already present.
        unitsAnimators = new Dictionary<string, Animator>();

        gameObject.SetActive(true);

        // Icons from the previous build are destroyed before the new ones are placed.
        if(oldIcons.Count > 0 )
        {
            for(int i = oldIcons.Count-1; i >= 0; i--)
            {
                Destroy(oldIcons[i]);
            }
        }

        // The tower strip is 65 units wide per scout tower.
        stPanel.sizeDelta = new Vector2(numScoutTowers * 65, stPanel.sizeDelta[1]);
        eiPanel.sizeDelta = new Vector2(numScoutTowers * 65, eiPanel.sizeDelta[1]);

        int it = 0;

        // Only towers named Scouts or Rangers get an icon; the index counts just those, so their
        // icons are numbered from 0 upward for the layout.
        foreach (TowerManager towerInMap in MapManager.mm.towersInMap)
        {
            if (towerInMap.towerName == "Scouts" || towerInMap.towerName == "Rangers")
            {
                AddTowerIcon(towerInMap, it);
                it++;
            }
        }

        int it2 = 0;
        // Enemy icons follow the dictionary's key order.
        foreach (string enemy in totalWaveUnits.Keys)
        {
            AddEnemyIcon(enemy, it2);
            it2++;
        }


        // Path type codes used throughout: 0 ground, 1 sapper, 4 water, 5 amphibian, 6 air and -1
        // unknown. A type missing from typesAmounts shows x0.
        if (pathShower.typesAmounts.ContainsKey(0))
        {
            groundPathVar.text = "x" + pathShower.typesAmounts[0];
        }
        else
        {
            groundPathVar.text = "x" + 0;
        }

        if (pathShower.typesAmounts.ContainsKey(4))
        {
            waterPathVar.text = "x" + pathShower.typesAmounts[4];
        }
        else
        {
            waterPathVar.text = "x" + 0;
        }

        if (pathShower.typesAmounts.ContainsKey(5))
        {
            amphibianPathVar.text = "x" + pathShower.typesAmounts[5];
        }
        else
        {
            amphibianPathVar.text = "x" + 0;
        }

        if (pathShower.typesAmounts.ContainsKey(6))
        {
            airPathVar.text = "x" + pathShower.typesAmounts[6];
        }
        else
        {
            airPathVar.text = "x" + 0;
        }

        if (pathShower.typesAmounts.ContainsKey(1))
        {
            sapperPathVar.text = "x" + pathShower.typesAmounts[1];
        }
        else
        {
            sapperPathVar.text = "x" + 0;
        }

        if (pathShower.typesAmounts.ContainsKey(-1))
        {
            unknownPathVar.text = "x" + pathShower.typesAmounts[-1];
        }
        else
        {
            unknownPathVar.text = "x" + 0;
        }

        // currWave is shown one-based: currWave 2 of 10 waves reads 3/10.
        waves.text = (EnemiesManager._enemiesManager.currWave + 1) + "/" + EnemiesManager._enemiesManager.numberOfWaves;
    }

    public void AddEnemyIcon(string enemy, int num)
    {
        bool isPar = false;
        int center = 0;
        // Icons spread around x 0, 76 units apart, filling rightward up to the centre index and
        // then leftward. With 3 types (center 1), indices 0, 1 and 2 land at 0, 76 and -76. With 4
        // types (center 2) they land at 38, 114, -38 and -114, using the integer 76/2 = 38.
        if(numEnemyTypes % 2 == 0)
        {
            isPar = true;
            center = numEnemyTypes / 2;
        }
        else
        {
            
            center = numEnemyTypes / 2;
        }

        float posX = 0f;

        if(numEnemyTypes == 1)
        {
            posX = 0;
        }
        else if (isPar)
        {
            if (num < center)
            {
                posX = (num * 76) + (76/2);
            }
            else
            {
                posX = (center * 76) - (num * 76) - (76 / 2);
            }
            
        }
        else
        {
            if (num <= center)
            {
                posX = num * 76;
            }
            else
            {
                posX = (center * 76) - (num * 76);
            }
            
        }


        GameObject newEnemy = Instantiate(enemyIconPrefab);

        // The icon is given the enemy name and that enemy's wave count.
        newEnemy.GetComponent<EnemyIconElement>().InitElement(enemy, totalWaveUnits[enemy]);

        oldIcons.Add(newEnemy);

        // OnPointerEnter reads this name and the tag set below to treat the object as an enemy
        // icon and find its paths.
        newEnemy.name = enemy;
        newEnemy.GetComponent<RectTransform>().SetParent(eiPanel, false);
        newEnemy.transform.localPosition = new Vector3(posX, 0, 0);

        unitsAnimators.Add(enemy, newEnemy.GetComponent<EnemyIconElement>().iconAnimator);

        MouserPointerHandler.mph.AddMouseTracker(newEnemy,
            delegate (GameObject hovered) { OnPointerEnter(hovered); },
            delegate (GameObject hovered) { OnPointerExit(hovered); }
            );

        newEnemy.tag = "enemyIcon";

    }

    public void AddTowerIcon(TowerManager tower, int num)
    {
        // Same layout as AddEnemyIcon, but centred on numScoutTowers instead of the enemy count.
        bool isPar = false;
        int center = 0;
        if (numScoutTowers % 2 == 0)
        {
            isPar = true;
            center = numScoutTowers/2;
        }
        else
        {
            center = (numScoutTowers / 2);
        }

        float posX = 0f;

        if (numScoutTowers == 1)
        {
            posX = 0;
        }
        else if ( isPar)
        {
            if(num < center)
            {
                posX = (num*76) + (76/2);
            }
            else
            {
                posX =  (center*76) - (num *76) - (76/2);
            }
        }
        else
        {
            if (num <= center)
            {
                posX = (num * 76);
            }
            else
            {
                posX = (center * 76) - (num * 76);
            }
        }

        // Built in code as an Image with the scout sprite and a Button, set to a 66-unit square
        // (58 plus 8) inside the tower strip.
        GameObject newTower = new GameObject(tower.towerName);
        oldIcons.Add(newTower);
        Image towerImage = newTower.AddComponent<Image>();
        towerImage.sprite = scoutTowerSprite;
        towerImage.preserveAspect = true;
        newTower.AddComponent<Button>();
        newTower.GetComponent<RectTransform>().SetParent(stPanel, false);

        newTower.GetComponent<RectTransform>().sizeDelta = new Vector2(58+8, 58+8);
        newTower.transform.localPosition = new Vector3(posX, 0, 0);

        newTower.tag = "towerIcon";
    }

    public void OpenEnemyStats(string enemy)
    {
    }

    /// <summary>
    /// Lights every path type that carries the given unit. For each path id whose unit table
    /// contains the name, pathTypes gives the type code that picks one of the six animators; other
    /// codes light nothing. Unknown goes straight to the unknown path image.
    /// </summary>
    public void BlinkPathsPerUnit(string unit)
    {
        if (unit == "Unknown")
        {
            unknownAnimator.SetBool("isBlinking", true);
        }
        else
        {
            foreach (int path in pathShower.amountOfUnitsPerPath.Keys)
            {
                if (pathShower.amountOfUnitsPerPath[path].ContainsKey(unit))
                {
                    switch (pathShower.pathTypes[path])
                    {
                        case 0:
                            groundAnimator.SetBool("isBlinking", true);
                            break;

                        case 1:
                            sapperAnimator.SetBool("isBlinking", true);
                            break;

                        case 4:
                            waterAnimator.SetBool("isBlinking", true);
                            break;

                        case 5:
                            amphibianAnimator.SetBool("isBlinking", true);
                            break;

                        case 6:
                            airAnimator.SetBool("isBlinking", true);
                            break;

                        case -1:
                            unknownAnimator.SetBool("isBlinking", true);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works in the reverse direction: lights the icon of every unit on any path of the given type.
    /// Each such unit must have an icon in unitsAnimators, because the indexer throws on a missing
    /// key. For -1, only the Unknown icon lights, and only when that type has paths.
    /// </summary>
    public void BlinkUnitsPerPath(int pathType)
    {
        if(pathType == -1 && pathShower.pathIndicesPerType.ContainsKey(pathType))
        {
            unitsAnimators["Unknown"].SetBool("isBlinking", true);
        }
        else
        {
            if (pathShower.pathIndicesPerType.ContainsKey(pathType))
            {
                foreach (int pathId in pathShower.pathIndicesPerType[pathType])
                {
                    foreach (string unit in pathShower.amountOfUnitsPerPath[pathId].Keys)
                    {
                        unitsAnimators[unit].SetBool("isBlinking", true);
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Clears the flag on all six path animators and on every enemy icon, so no highlight stays on
    /// after the pointer leaves.
    /// </summary>
    public void StopAllBlinking()
    {

        groundAnimator.SetBool("isBlinking", false);
        waterAnimator.SetBool("isBlinking", false);
        airAnimator.SetBool("isBlinking", false);
        sapperAnimator.SetBool("isBlinking", false);
        unknownAnimator.SetBool("isBlinking", false);
        amphibianAnimator.SetBool("isBlinking", false);

        if (unitsAnimators.Count > 0)
        {
            foreach (KeyValuePair<string, Animator> unit in unitsAnimators)
            {
                unit.Value.SetBool("isBlinking", false);
            }
        }
    }


    // Update is called once per frame
    void Update () {
		
	}

    private void OnPointerEnter(GameObject hovered)
    {
        // Enemy icons are recognised by tag and keyed by name; every other hovered object is
        // matched by name only.
        if(hovered.tag == "enemyIcon")
        {
            BlinkPathsPerUnit(hovered.name);

            if(hovered.name != "Unknown"){
                GUIManager.GUIMain.ttp.SetTooltip(hovered.name + " [Click for details]");
            }
            else
            {
                // For the Unknown icon, a count of zero reports that every enemy has been
                // identified; with no Unknown entry, no tooltip is set.
                if(totalWaveUnits.ContainsKey("Unknown"))
                {
                    if(totalWaveUnits["Unknown"] == 0)
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("All the incoming enemies have been identified");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Unidentified enemies");
                    }
                }
            }

            
        }
        else
        {
            // Hovering a path image both sets its tooltip and lights the units that travel on that
            // path type.
            switch (hovered.name)
            {
                case "Ground":
                    GUIManager.GUIMain.ttp.SetTooltip("Used ground paths");
                    BlinkUnitsPerPath(0);
                    break;

                case "Sapper":
                    GUIManager.GUIMain.ttp.SetTooltip("Used sapper paths");
                    BlinkUnitsPerPath(1);
                    break;

                case "Water":
                    GUIManager.GUIMain.ttp.SetTooltip("Used water paths");
                    BlinkUnitsPerPath(4);
                    break;

                case "Amphibian":
                    GUIManager.GUIMain.ttp.SetTooltip("Used amphibian paths");
                    BlinkUnitsPerPath(5);
                    break;

                case "Air":
                    GUIManager.GUIMain.ttp.SetTooltip("Used air paths");
                    BlinkUnitsPerPath(6);
                    break;

                case "Unknown":
                    GUIManager.GUIMain.ttp.SetTooltip("Undetected paths");
                    BlinkUnitsPerPath(-1);
                    break;
                case "RePath":
                    Debug.Log(MapManager.mm.scoutTowersInMap);
                    // Only the repath tooltip here checks the global tooltip switch.
                    if (GUIManager.GUIMain.tooltipsEnabled)
                    {
                        if (MapManager.mm.scoutTowersInMap >= 1)
                        {
                            GUIManager.GUIMain.ttp.SetTooltip("Show me again the incoming paths!");
                        }
                        else
                        {
                            GUIManager.GUIMain.ttp.SetTooltip("No info available due to the lack of Scouts");
                        }
                    }
                    break;
            }
            
        }
    }

    private void OnPointerExit(GameObject hovered)
    {
        StopAllBlinking();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void Repath()
    {
        GUIManager.GUIMain.ttp.HideTooltip();
        ClosePanel();
        // ClosePanel unpauses the game, so the pause is taken again at once and the game stays
        // paused while pathShower shows the paths again.
        SpeedManager._sm.SystemPause();
        pathShower.RedisplayPaths();
    }
}
