using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The status panel beside the tubes: the router's routing table, its external address, the NAT
/// mappings shown so far, and the message at the end of a game.
/// </summary>
public class StatusScript : MonoBehaviour
{
    public Text RoutingText;
    public Text ExternalAdressText;
    public Text NatText;
    public Text MessageText;

    public void Clear()
    {
        RoutingText.text = "";
        ExternalAdressText.text = "";
        NatText.text = "";
        MessageText.text = "";
    }

    public void ShowISPInfo()
    {
        string s = "Routing-Tabelle:";
        foreach (var entry in RoutingTable.Entries)
        {
            s += "\n" + IpUtils.ConvertUIntToString(entry.SourceFrom) + " - " + IpUtils.ConvertUIntToString(entry.SourceTo) + " -> " + IpUtils.ConvertUIntToString(entry.Destination);
        }
        RoutingText.text = s;
    }

    public void ShowExternalIP()
    {
        ExternalAdressText.text = "Externe IP: " + IpUtils.ConvertUIntToString(Run.CurrentRun.ExternalAdress);
    }

    public void ShowCurrentNatInfo()
    {
        string s = "NAT-Tabelle:";
        foreach (var entry in NatTable.CurrentEntries)
        {
            s += "\n" + entry.InternalAdress.getStrAdressWithPort() + " <-> " + entry.ExternalAdress.getStrAdressWithPort();
        }
        NatText.text = s;
    }

    public void ShowAll()
    {
        ShowISPInfo();
        ShowExternalIP();
        ShowCurrentNatInfo();
    }

    public void FinishGame(string message)
    {
        MessageText.text = message;
    }
}
