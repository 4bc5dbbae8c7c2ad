using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Vectrosity;


public class AttackPathsManager : MonoBehaviour
{

    /// <summary>
    /// Single shared instance set in AwakeCall; duplicates destroy their own GameObject.
    /// </summary>
    public static AttackPathsManager apm;

    public Dictionary<int, Dictionary<int, AttackArc>> attackArcs; //provincia di provenienza, provincia di destinazione
    public List<KeyValuePair<int, int>> visibleArcs; //tutte le frecce che sono attualmente visibili
    List<int> results; //percorso migliore

    public int totalLenght;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    void AwakeCall(AwakenCompletedEvent e)
    {
        if (apm == null)
        {
            apm = this;
        }
        else if (apm != this)
        {
            Destroy(gameObject);
        }
    }

    void InitCall(InitCompletedEvent e)
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition  = new Vector2(0, 0);
    }

    void Start()
    {
    }

    public void InitArcs() 
    {
        attackArcs = new Dictionary<int, Dictionary<int, AttackArc>>();
        visibleArcs = new List<KeyValuePair<int, int>>();

        //prendo tutte le frecce e gli assegno i dati che riguardano l'attacco
        foreach (RectTransform arcPrefab in gameObject.GetComponentsInChildren<RectTransform>())
        {
            if (arcPrefab.gameObject.tag == "AttackArc") {

                AttackArc arc = new AttackArc();

                arc.arcObject = arcPrefab;

                // The arc name must be "attack-target", e.g. "3-7" gives attackProvince 3 and
                // targetProvince 7; other names throw on Parse or indexing.
                arc.attackProvince = int.Parse(arcPrefab.gameObject.name.Split('-')[0]);

                arc.targetProvince = int.Parse(arcPrefab.gameObject.name.Split('-')[1]);

                //cerco le componenti dell'arco
                foreach (RectTransform component in arcPrefab.GetComponentsInChildren<RectTransform>())
                {
                    switch (component.name)
                    {
                        case "Arrow":
                            arc.arrow = component;
                            arc.xScale = component.localScale.x;
                            break;
                        case "Value":
                            TextMeshProUGUI text = component.GetComponent<TextMeshProUGUI>();
                            // The label text is the arc travel time and must be an integer; its
                            // parent is hidden so only the arrow shows.
                            arc.duration = int.Parse(text.text);
                            text.transform.parent.gameObject.SetActive(false);
                            break;
                    }
                }

                // Each arc is stored under both provinces, so attackArcs[a][b] and
                // attackArcs[b][a] give the same object; a second arc between the same pair throws
                // on Add.
                if (!attackArcs.ContainsKey(arc.attackProvince))
                {
                    attackArcs.Add(arc.attackProvince, new Dictionary<int, AttackArc>());
                    attackArcs[arc.attackProvince].Add(arc.targetProvince, arc);
                }
                else
                {
                    attackArcs[arc.attackProvince].Add(arc.targetProvince, arc);
                }

                if (!attackArcs.ContainsKey(arc.targetProvince))
                {
                    attackArcs.Add(arc.targetProvince, new Dictionary<int, AttackArc>());
                    attackArcs[arc.targetProvince].Add(arc.attackProvince, arc);
                }
                else
                {
                    attackArcs[arc.targetProvince].Add(arc.attackProvince, arc);
                }
                

                //alla fine disattivo tutti
                arc.arcObject.gameObject.SetActive(false);

            }
            
        }

        InitNeighbors();
    }

    public void PathFind(int targetProvince) {
        //nascondo tutte le frecce
        HideAllArcs();

        // Start is always province 0 here, and results stays null when the target is unreachable,
        // so no arcs are shown.
        results = SeekPath(0, targetProvince);
        if(results != null) {

            results.Reverse(); //Il percorso viene restituito invertito

            for (int i = 0; i < results.Count() - 1; i++) {
                ShowArc(results[i], results[i + 1]);
            }
        }
    }

    //metodo per cercare percorsi per l'IA
    public void PathFind(int target, int source) {
        //nascondo tutte le frecce
        HideAllArcs();

        results = SeekPath(source, target);
        if (results != null) {

            results.Reverse(); //Il percorso viene restituito invertito
            // Reset so totalLenght adds up only the arcs of this path; the other overload does not
            // reset it and keeps accumulating.
            totalLenght = 0;

            for (int i = 0; i < results.Count() - 1; i++) {
                ShowArc(results[i], results[i + 1]);
            }
        }
    }

    public int PathLength(int target, int source) {
        results = SeekPath(source, target);
        if (results != null) {

            results.Reverse(); //Il percorso viene restituito invertito
            int _l = 0;

            for (int i = 0; i < results.Count() - 1; i++) {
                _l += ArcLength(results[i], results[i + 1]);
            }

            return _l;
        }
        else
            return -1;
    }

    /// <summary>
    /// Unlike PathLength there is no null check: SeekKrovanPath throws a KeyNotFoundException on an
    /// unreachable target instead of returning null.
    /// </summary>
    public int KrovanPathLength(int target, int source) {
        results = SeekKrovanPath(source, target);
  
        results.Reverse();
        int _l = 0;

        for (int i = 0; i < results.Count() - 1; i++) {
            _l += ArcLength(results[i], results[i + 1]);
        }

        return _l;
    }

    public void InitNeighbors() {
        // Assumes provinces 0 to 25 all have at least one arc; a missing index throws on lookup.
        for(int i = 0; i < 26; i++) {
            foreach(AttackArc arc in attackArcs[i].Values) {
                if(arc.attackProvince == i) {
                    ProvinceAccess.pa.GetNeighbors(i).Add(arc.targetProvince);
                }
                else {
                    ProvinceAccess.pa.GetNeighbors(i).Add(arc.attackProvince);
                }
            }
        }
    }

    public void ShowArc(int attack, int target)
    {
        // Since the arc is shared by both directions, the arrow keeps its x scale when travelling
        // from its own attack side and is mirrored when going the other way.
        if(attackArcs[attack][target].attackProvince == attack)
        {
            attackArcs[attack][target].arrow.localScale = new Vector3(attackArcs[attack][target].xScale, attackArcs[attack][target].arrow.transform.localScale.y, 1);
        }
        else
        {
            attackArcs[attack][target].arrow.localScale = new Vector3(-attackArcs[attack][target].xScale, attackArcs[attack][target].arrow.transform.localScale.y, 1);
        }

        attackArcs[attack][target].arcObject.gameObject.SetActive(true);
        // totalLenght grows with each shown arc and is never reduced by HideArc or HideAllArcs.
        totalLenght += attackArcs[attack][target].duration;
        visibleArcs.Add(new KeyValuePair<int, int>(attack, target));
    }

    public int ArcLength(int attack, int target)
    {
        return attackArcs[attack][target].duration;
    }

    /// <summary>
    /// Outputs all the attacks the parameter province can do
    /// </summary>
    /// <param name="province"></param>
    public void ShowAllArcsForProvince(int province)
    {
        foreach(AttackArc arc in attackArcs[province].Values)
        {
            // Same direction rule as ShowArc, but y is set to 1 instead of keeping the arrow's
            // current y scale.
            if (attackArcs[arc.attackProvince][arc.targetProvince].attackProvince == province)
            {
                attackArcs[arc.attackProvince][arc.targetProvince].arrow.localScale = new Vector3(attackArcs[arc.attackProvince][arc.targetProvince].xScale, 1 , 1);
            }
            else
            {
                attackArcs[arc.attackProvince][arc.targetProvince].arrow.localScale = new Vector3(-attackArcs[arc.attackProvince][arc.targetProvince].xScale, 1, 1);
            }

            attackArcs[arc.attackProvince][arc.targetProvince].arcObject.gameObject.SetActive(true);
            totalLenght += attackArcs[arc.attackProvince][arc.targetProvince].duration;
            visibleArcs.Add(new KeyValuePair<int, int>(arc.attackProvince, arc.targetProvince));
        }
    }

    public void HideArc(int attack, int target)
    {
        attackArcs[attack][target].arcObject.gameObject.SetActive(false);
        // KeyValuePair compares by value, so this removes the first entry with the same key and
        // value order; showing b-a and hiding a-b leaves the entry listed.
        visibleArcs.Remove(new KeyValuePair<int, int>(attack, target));
    }

    public void HideAllArcs()
    {
        // Only arcs recorded in visibleArcs get hidden; arcs turned on another way stay visible.
        int _tempCount = visibleArcs.Count();
        for (int i = 0; i < _tempCount; i++)
        {
            attackArcs[visibleArcs[i].Key][visibleArcs[i].Value].arcObject.gameObject.SetActive(false);

        }

        visibleArcs.Clear();
    }

    //PATHFINDING

    List<int> allPlayerProvinces; //province che ha il player

    Dictionary<int, int> distances; //distanza minima tra due punti
    Dictionary<int, int> previousOnes; //provincia precedente sul percorso minimo
    List<int> shortestPath; //tiene traccia del percorso più breve
    Dictionary<int, int> vertexQueue; //coda delle provincie controllate dall'algoritmo

    public void InitSearch() {
        allPlayerProvinces = new List<int>();
        distances = new Dictionary<int, int>();
        shortestPath = new List<int>();
        previousOnes = new Dictionary<int, int>();
        vertexQueue = new Dictionary<int, int>();

        allPlayerProvinces.AddRange(GameDataManager._gm.PlayerProvinces());

        foreach (int province in allPlayerProvinces) { 
            // 10000 stands for "not reached yet"; a path longer than 10000 would never be
            // recorded.
            distances.Add(province, 10000);
            previousOnes.Add(province, -1);
        }
    }


    /// <summary>
    /// Dijkstra-style search over provinces the player holds plus the end province; returns the
    /// path from end back to start, or null when end cannot be reached from start.
    /// </summary>
    public List<int> SeekPath(int start, int end) {
        //inizializzo le variabili per la ricerca
        InitSearch();

        //controllo se è presente l'obiettivo fra le province visitabili
        if (!allPlayerProvinces.Contains(end)) {
            // The target may be hostile, so it is added as the one non-owned province the search
            // may enter, letting a path end on it.
            allPlayerProvinces.Add(end);
            distances.Add(end, 10000);
            previousOnes.Add(end, -1);
        }

        int minimumDist = 0;
        int minimumPosition = 0;

        // The start has no distances entry, so it only works as a source; a neighbor equal to
        // start that is not player-held makes distances[node] throw.
        vertexQueue.Add(start, 0);
        while (vertexQueue.Count() > 0) {

            // The queue is a Dictionary and First() returns an entry in insertion order, not the
            // smallest distance, so this is not a true priority pick and the result depends on the
            // order nodes were added.
            minimumDist = vertexQueue.First().Value;
            minimumPosition = vertexQueue.First().Key;
            vertexQueue.Remove(minimumPosition);

            foreach (int node in GetNeighbors(minimumPosition, end)) {
                
                //aggiungo la durata (tempo) della freccia che sto controllando a come ci sono arrivato
                int arcDuration = attackArcs[minimumPosition][node].duration;
                int newDist = minimumDist + arcDuration;

                //infine se la distanza che ho calcolato è minore dell'ultima registrata, lo sostituisco
                if (newDist < distances[node]) {

                    if (vertexQueue.ContainsKey(node)) {
                        vertexQueue.Remove(node);
                    }

                    //segno la distanza
                    distances[node] = newDist;
                    //salvo da dove sono venito
                    previousOnes[node] = minimumPosition;
                    //rimetto nella coda con la nuova distanza
                    vertexQueue.Add(node, distances[node]);

                }
            }

           

        }
        int curPos = end;
        // Walks the predecessor links back from end; an unreached node keeps -1 and the lookup of
        // -1 throws, which the catch turns into a null result.
        while(curPos != start) { //ricostruisco il percorso

            try {
            shortestPath.Add(curPos);
            curPos = previousOnes[curPos];
            }
            catch(Exception) {
                return null;
            }

        }
        shortestPath.Add(curPos);

        return shortestPath;
    }



    public List<int> GetNeighbors(int node, int target) { //restituisco tutti i vicini della provincia data

        List<int> neighbors = new List<int>();


        
        // Every neighbor held by the player is passable; a non-owned neighbor is only allowed when
        // it is the target.
        foreach(KeyValuePair<int, AttackArc> kvp in attackArcs[node]) {
            //se sono amico devo conquistare qualcosa
            //aggiungo al percorso solo le province che possiedo o quella ostile che voglio prendere
            if (allPlayerProvinces.Contains(kvp.Key)) {
                neighbors.Add(kvp.Key);
            }
            else {
                if (kvp.Key == target) {
                    neighbors.Add(kvp.Key);
                }
            }
            
        }
        
        
        return neighbors;
    }


    //SEARCH KROVAN

    List<int> allKrovanProvinces; //province che ha krovan

    public void InitKrovanSearch() {
        allKrovanProvinces = new List<int>();
        distances = new Dictionary<int, int>();
        shortestPath = new List<int>();
        previousOnes = new Dictionary<int, int>();
        vertexQueue = new Dictionary<int, int>();

        allKrovanProvinces.AddRange(GameDataManager._gm.NonPlayerProvinces());

        foreach (int province in allKrovanProvinces) {
            distances.Add(province, 10000);
            previousOnes.Add(province, -1);
        }
    }


    /// <summary>
    /// Same search as SeekPath but over provinces not held by the player, for the computer
    /// opponent's routes.
    /// </summary>
    public List<int> SeekKrovanPath(int start, int end) {

        //inizializzo le variabili per la ricerca
        InitKrovanSearch();

        //controllo se è presente l'obiettivo fra le province visitabili
        if (!allKrovanProvinces.Contains(end)) {
            allKrovanProvinces.Add(end);
            distances.Add(end, 10000);
            previousOnes.Add(end, -1);
        }

        int minimumDist = 0;
        int minimumPosition = 0;

        vertexQueue.Add(start, 0);
        while (vertexQueue.Count() > 0) {

            minimumDist = vertexQueue.First().Value;
            minimumPosition = vertexQueue.First().Key;
            vertexQueue.Remove(minimumPosition);

            foreach (int node in GetKrovanNeighbors(minimumPosition, end)) {

                //aggiungo la durata (tempo) della freccia che sto controllando a come ci sono arrivato
                int arcDuration = attackArcs[minimumPosition][node].duration;
                int newDist = minimumDist + arcDuration;

                //infine se la distanza che ho calcolato è minore dell'ultima registrata, lo sostituisco
                if (newDist < distances[node]) {

                    if (vertexQueue.ContainsKey(node)) {
                        vertexQueue.Remove(node);
                    }

                    //segno la distanza
                    distances[node] = newDist;
                    //salvo da dove sono venito
                    previousOnes[node] = minimumPosition;
                    //rimetto nella coda con la nuova distanza
                    vertexQueue.Add(node, distances[node]);

                }
            }
        }
        int curPos = end;
        // No try here: an unreachable end looks up -1 and throws.
        while (curPos != start) { //ricostruisco il percorso
            shortestPath.Add(curPos);
            curPos = previousOnes[curPos];
        }
        shortestPath.Add(curPos);

        return shortestPath;
    }

    public List<int> GetKrovanNeighbors(int node, int target) { //restituisco tutti i vicini della provincia data

        List<int> neighbors = new List<int>();

        foreach (KeyValuePair<int, AttackArc> kvp in attackArcs[node]) {
            //se sono krovan devo uscire dalle mie provincie
            //aggiungo al percorso solo le province che non possiedo o io ho quella ostile che voglio prendere (posso uscire da lì, ma devo entrare lo stesso)
            if (allKrovanProvinces.Contains(kvp.Key)) {
                neighbors.Add(kvp.Key);
            }
            else {
                if (kvp.Key == target) {
                    neighbors.Add(kvp.Key);
                }
            }

        }


        return neighbors;
    }
}
