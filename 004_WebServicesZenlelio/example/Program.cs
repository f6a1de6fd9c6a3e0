/*
 * Takes a patient ID from the first argument, or else from one console line. It then opens a
 * channel through the client endpoint configured under the name "Device". Over that channel it
 * prints the device's identity, the English text of error 1, the full data of every listed
 * measurement, the newest measurement IDs, and the newest wavefront data for each side.
 */
using System;
using System.ServiceModel;
using WebServices.Zenlelio;

namespace Example
{
    /// <summary>
    /// Reads a patient's measurements from the device: Example.exe &lt;patient ID&gt;
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // Console.ReadLine returns null at the end of input, so the requests can carry a null
            // patient ID.
            var patientID = args.Length > 0 ? args[0] : Console.ReadLine();
            // Disposing the factory at the end of the block closes the channel made from it.
            using (var factory = new ChannelFactory<PatientData>("Device"))
            {
                var device = factory.CreateChannel();
                Console.WriteLine("Device {0}, software {1}, protocol {2}", device.GetDeviceID(), device.GetSoftwareVersion(), device.GetProtocolVersion());
                Console.WriteLine("Error 1: " + device.GetErrorMessage("1", "en"));

                // The service sends an empty list as none.
                var measurementIDs = device.GetMeasurementsList(new MeasurementListRequestMessage { PatientID = patientID }).MeasurementIDs ?? new string[0];
                Console.WriteLine("Measurements of {0}: {1}", patientID, string.Join(", ", measurementIDs));
                foreach (var measurementID in measurementIDs)
                {
                    Print(device.GetPatientMeasurement(new MeasurementDataRequestMessage { MeasurementID = measurementID, DataType = enumDataType.All }));
                }

                var latest = device.GetLatestMeasurement(new MeasurementLastestPatientMessage { PatientID = patientID });
                // This uses the same null guard as the measurement list.
                Console.WriteLine("Newest: " + string.Join(", ", latest.MeasurementIDs ?? new string[0]));
                foreach (Sides side in new[] { Sides.RIGHT, Sides.LEFT })
                {
                    Console.Write("Newest {0} WF: ", side);
                    // Only WF data is requested here, so ToPoData is normally null, and Print
                    // writes a null field as empty text.
                    Print(device.GetLatestMeasurementData(new MeasurementLastestDataMessage { PatientID = patientID, Side = side, DataType = enumDataType.WF }));
                }
            }
        }

        private static void Print(MeasurementDataResponseMessage data)
        {
            Console.WriteLine("{0} {1}: WF [{2}] ToPo [{3}]", data.MeasurementID, data.Side, data.WFData, data.ToPoData);
        }
    }
}
