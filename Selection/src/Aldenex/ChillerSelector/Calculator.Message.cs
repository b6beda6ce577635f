using static zentaVio.Generic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Aldenex.ChillerSelector
{
	public static partial class Calculator
	{
		public class Message
		{
			public Tuple<ResourceManagers, string> Text;

			public Message()
			{
				// The default text points to the "TextNotFound" key, so an unset message still
				// resolves to a lookup entry.
				Text = new Tuple<ResourceManagers, string>(ResourceManagers.Text, "TextNotFound");
			}

			public Message(Tuple<ResourceManagers, string> t)
			{
				Text = t;
			}
		}

#if false // older copy of AirToWaterResults: Calculator.ComponentData.cs holds the one callers use
		public class AirToWaterResults
        {
            public class Data
            {
                public bool ToDo; // true se prevedo calcolo parziale

                public bool Status;			// Solo pressostato
                public int Capacity;
                public int Capacity_no_glycol;
                public int Capacity_Asked;
                public int Capacity_Asked_Tolerance;
                public AttributeResult Capacity_Status;
                public int Power;
                public int Power_no_glycol;
                public int Power_no_fan;
				public int Power_no_fan_no_pumps;
                public double Current;

                public WaterExchangerResultsData WaterExchanger;
                public List<Envelope> Envelopes;

                public List<partLoad.AirToWaterGridRow> PartLoadData;
                public List<pumpData> Pumps;

                public List<Tuple<ResourceManagers, string>> Messages;

                /// <summary>
                /// Restituisce il valore di EER di questi dati.
                /// </summary>
                public double EER()
                {
                    // Returns 0 if capacity or power is zero. For example, 30000 / 10000 gives
                    // 3.0.
                    if(Capacity != 0 && Power != 0) return (double)Capacity / (double)Power;
                    return 0;
                }
                public Data()
                {
                    // The requested capacity, its tolerance and its status are set only here.
                    // ClearData does not reset them.
                    Capacity_Asked = 0;
                    Capacity_Asked_Tolerance = 0;
                    Capacity_Status = AttributeResult.Default;
                    WaterExchanger = new WaterExchangerResultsData();
					            
                    Envelopes = new List<Envelope>();
					          
                    PartLoadData = new List<partLoad.AirToWaterGridRow>();
                    Pumps = new List<pumpData>();

                    Messages = new List<Tuple<ResourceManagers, string>>();

                    // ClearData runs after WaterExchanger and Pumps are created, because it clears
                    // both.
                    ClearData();
                }
                public void ClearData()
                {
                    Status = false;
                    Capacity = 0;
                    Capacity_no_glycol = 0;
                    Power = 0;
                    Power_no_glycol = 0;
                    Power_no_fan = 0;
					Power_no_fan_no_pumps = 0;
                    Current = 0;
					
                    WaterExchanger.ClearData();
                    Pumps.Clear();

                    Messages.Clear();
                }
                /// <summary>
                /// Vengono copiati i dati dell'oggetto attuale tranne le pompe. Copia in copyTo e non restituisce niente per problemi di Deep Copy (molto probabilmente devo convertire le
                /// virgole nei punti).
                /// </summary>
                /// <param name="copyTo"></param>
                public void CopyToKeepingPumps(ref Data copyTo)
                {
                    List<pumpData> tempPumps = copyTo.Pumps;
                    // The deep copy replaces copyTo entirely. The caller's pump list, which is the
                    // same instance, is put back afterwards.
                    copyTo = this.DeepCopy<Data>();
                    copyTo.Pumps = tempPumps;
                }
            }

        }
#endif
    }
}
