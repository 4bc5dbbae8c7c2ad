using Vectrosity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AttackArc //contiene i dati dell'arco di attacco (da 1 provincia a 2 provincia)
{
    public int attackProvince; //provincia da cui parte l'attacco
    public int targetProvince; //provincia di destinazione

    /// <summary>
    /// Added together along a route to give its length.
    /// </summary>
    public int duration; //durata trasferimento truppe

    /// <summary>
    /// Kept positive; the sign is flipped when shown to point the arrow the other way.
    /// </summary>
    public float xScale; //scala dell'arco freccia , importante è la x perché cambia in base alla rotazione dell'arco se é rivolta a sx o dx

    public RectTransform arrow; //RectTransform dell'arco
    public RectTransform arcObject; //RectTransform del padre dell'arco (a cui va attaccata in gerarchia)
}
