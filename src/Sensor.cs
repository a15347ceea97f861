/*
 * Declares an empty Sensor type in the VelvoTra namespace, with no members.
 */
using System.Xml.Serialization;
using Microsoft.Win32;


namespace VelvoTra
{
    public class Sensor
    {
        
    }
}
