/*
 * Builds the in-memory archive by loading each data list from its XML file on construction, so
 * other code can then read the public collections.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Xml.Serialization;

namespace VelvoTra
{
	public class DataArchive
	{
		// Variables
		public ObservableCollection<Handsender> handsenderListAll;
		public ObservableCollection<Steuereinheit> steuereinheitListAll;
		public ObservableCollection<Protocol> protocolListAll;
		public ObservableCollection<RfGeneralProtocol> rfGeneralProtocolListAll;
		public ObservableCollection<Sensor> sensorListAll;
		public ObservableCollection<Preset> presetListAll;


		//Constructor
		public DataArchive()
		{
			// The loads run in order; if one throws, an error box is shown and that list and every
			// list after it stay null.
			try
			{
				handsenderListAll = Handsender.deserializeListFromXML();
				steuereinheitListAll = Steuereinheit.deserializeListFromXML();
				protocolListAll = Protocol.deserializeListFromXML();
				rfGeneralProtocolListAll = RfGeneralProtocol.deserializeListFromXML();
				presetListAll = Preset.deserializeListFromXML();
			}
			catch (Exception)
			{
				Global.messageBoxErrorCode(Global.ERROR_DESERIALIZE_XML);
			}
		}
	}
}
