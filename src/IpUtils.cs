/*
 * Converts between dotted IPv4 strings and numbers, and hands out addresses. Internal addresses
 * come in sequence from a shared counter. External ones come from a fixed list, paired with random
 * ports. Parsing and ConvertUIntToString reverse each other's byte order, so a round trip returns
 * the same dotted text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class IpUtils
{
    /// <summary>
    /// Last octet of the next internal address, shared by every caller. As a byte it wraps to 0
    /// after 255.
    /// </summary>
    static byte ipCounter = 1;

    public static UInt32 WAN = getUInt32FromIPAdress("203.0.113.1");

    public static UInt32 EXT = getUInt32FromIPAdress("203.0.113.72");

    // One generator for all calls, so calls made close together still get different results.
    static System.Random random = new System.Random();
    
    public static uint createInternalIPAdress()
    {
        var adress = "192.168.1." + ipCounter.ToString();

        uint retA = getUInt32FromIPAdress(adress);

        ipCounter++;

        return retA;
    }

    public static uint getUInt32FromIPAdress(string adress)
    {
        string[] byteStrings = adress.Split('.');
        byte[] bytes = new byte[4];
        bytes[0] = BitConverter.GetBytes(Int32.Parse(byteStrings[3]))[0];
        bytes[1] = BitConverter.GetBytes(Int32.Parse(byteStrings[2]))[0];
        bytes[2] = BitConverter.GetBytes(Int32.Parse(byteStrings[1]))[0];
        bytes[3] = BitConverter.GetBytes(Int32.Parse(byteStrings[0]))[0];

        return BitConverter.ToUInt32(bytes, 0);
    }

    public static Adress generateRandomExternalAdress()
    {
        uint EXadress = generateRandomExternalIP();

        //generate random port 
        UInt16 port = (UInt16)random.Next(21, 300);

        return new Adress() { IpAdress = EXadress, Port = port };
    }

    public static uint generateRandomExternalIP()
    {
        //create gateway
        List<string> adresses = new List<string>();
        adresses.Add("172.217.20.109");
        adresses.Add("66.220.149.25");
        adresses.Add("208.65.153.238");

        // Next excludes its upper bound, so indices 0 to 2 cover all three addresses.
        string gatewayStringAdress = adresses[random.Next(0, 3)];
        return getUInt32FromIPAdress(gatewayStringAdress);
    }

    public static string ConvertUIntToString(uint adress)
    {
        byte[] bytes = BitConverter.GetBytes(adress);
        
        return bytes[3].ToString() + "." + bytes[2].ToString() + "." + bytes[1].ToString() + "." + bytes[0].ToString();
    }

    public static string ConvertAdressToString(Adress adress)
    {
        return ConvertUIntToString(adress.IpAdress) + ":" + adress.Port.ToString();
    }
}
