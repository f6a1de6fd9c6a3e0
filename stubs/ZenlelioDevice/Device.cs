// Stand-in for the measuring device's patient-data web service, which can't be had here: it
// answers the PatientData contract from a small XML data file instead of from the device.
using System;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using WebServices.Zenlelio;

namespace ZenlelioDevice
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Device : PatientData
    {
        private readonly XElement data;

        public Device(string dataFile)
        {
            data = XElement.Load(dataFile);
        }

        /// <summary>
        /// Hosts a device answering from the data file at the address, over BasicHttpBinding.
        /// </summary>
        public static ServiceHost Host(string address, string dataFile)
        {
            var host = new ServiceHost(new Device(dataFile));
            host.AddServiceEndpoint(typeof(PatientData), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }

        public MeasurementListResponseMessage GetMeasurementsList(MeasurementListRequestMessage request)
        {
            return new MeasurementListResponseMessage { MeasurementIDs = PatientMeasurements(request.PatientID).Select(m => (string)m.Attribute("ID")).ToArray() };
        }

        public MeasurementListResponseMessage GetLatestMeasurement(MeasurementLastestPatientMessage request)
        {
            return new MeasurementListResponseMessage { MeasurementIDs = PatientMeasurements(request.PatientID).Reverse().Take(1).Select(m => (string)m.Attribute("ID")).ToArray() };
        }

        public MeasurementDataResponseMessage GetPatientMeasurement(MeasurementDataRequestMessage request)
        {
            var measurement = data.Elements("Measurement").FirstOrDefault(m => (string)m.Attribute("ID") == request.MeasurementID);
            if (measurement == null)
            {
                throw new FaultException("Unknown measurement " + request.MeasurementID);
            }
            return Response(measurement, request.DataType);
        }

        public MeasurementDataResponseMessage GetLatestMeasurementData(MeasurementLastestDataMessage request)
        {
            var measurement = PatientMeasurements(request.PatientID).LastOrDefault(m => (string)m.Attribute("Side") == request.Side.ToString());
            if (measurement == null)
            {
                return new MeasurementDataResponseMessage { Side = Sides.UNDEFINED };
            }
            return Response(measurement, request.DataType);
        }

        public string GetErrorMessage(string errorNumber, string languageCode)
        {
            var error = data.Elements("Error").FirstOrDefault(e => (string)e.Attribute("Number") == errorNumber && (string)e.Attribute("Language") == languageCode);
            if (error == null)
            {
                throw new FaultException("Unknown error number " + errorNumber);
            }
            return error.Value;
        }

        public string GetDeviceID()
        {
            return (string)data.Attribute("ID");
        }

        public string GetSoftwareVersion()
        {
            return (string)data.Attribute("SoftwareVersion");
        }

        public string GetProtocolVersion()
        {
            return (string)data.Attribute("ProtocolVersion");
        }

        // The patient's measurements, oldest first.
        private IOrderedEnumerable<XElement> PatientMeasurements(string patientID)
        {
            return data.Elements("Measurement").Where(m => (string)m.Attribute("Patient") == patientID).OrderBy(m => (DateTime)m.Attribute("Time"));
        }

        private static MeasurementDataResponseMessage Response(XElement measurement, enumDataType dataType)
        {
            return new MeasurementDataResponseMessage
            {
                MeasurementID = (string)measurement.Attribute("ID"),
                Side = (Sides)Enum.Parse(typeof(Sides), (string)measurement.Attribute("Side")),
                WFData = dataType == enumDataType.ToPo ? null : (string)measurement.Element("WF"),
                ToPoData = dataType == enumDataType.WF ? null : (string)measurement.Element("ToPo")
            };
        }
    }
}
