/*
 * Each test gets a new instance of this class. That instance hosts the stub device on a free
 * loopback port, serving device.xml from the test output folder. It then calls the device through
 * a WCF channel over BasicHttpBinding, and Dispose tears both down after the test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using WebServices.Zenlelio;
using Xunit;
using ZenlelioDevice;

namespace Tests
{
    public class DeviceTests : IDisposable
    {
        private readonly ServiceHost host;
        private readonly ChannelFactory<PatientData> factory;
        private readonly PatientData device;

        public DeviceTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped right away so the
            // service host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = string.Format("http://127.0.0.1:{0}/Zenlelio/PatientData", ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();

            host = Device.Host(address, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.xml"));
            factory = new ChannelFactory<PatientData>(new BasicHttpBinding(), address);
            device = factory.CreateChannel();
        }

        public void Dispose()
        {
            // Abort does not throw on a faulted channel, and the fault tests below leave the
            // channel in that state.
            factory.Abort();
            host.Close();
        }

        [Fact]
        public void MeasurementsListNewestAndDataByType()
        {
            // The stub sorts a patient's measurements by their Time attribute, so this order is
            // the order of times in device.xml.
            Assert.Equal(new[] { "M-1001", "M-1002", "M-1003" }, device.GetMeasurementsList(new MeasurementListRequestMessage { PatientID = "P-100" }).MeasurementIDs);
            // A patient with no measurements gives an empty list. The check also accepts null,
            // because the example client notes that the service sends an empty list as none.
            Assert.Empty(device.GetMeasurementsList(new MeasurementListRequestMessage { PatientID = "P-999" }).MeasurementIDs ?? new string[0]);
            Assert.Equal(new[] { "M-1003" }, device.GetLatestMeasurement(new MeasurementLastestPatientMessage { PatientID = "P-100" }).MeasurementIDs);

            // Requesting only WF data makes the stub leave ToPoData null.
            var wf = device.GetPatientMeasurement(new MeasurementDataRequestMessage { MeasurementID = "M-1002", DataType = enumDataType.WF });
            Assert.Equal(Sides.LEFT, wf.Side);
            Assert.Equal("WF 0.09 -0.11 0.27", wf.WFData);
            Assert.Null(wf.ToPoData);
            var both = device.GetPatientMeasurement(new MeasurementDataRequestMessage { MeasurementID = "M-1002", DataType = enumDataType.WF_ToPo });
            Assert.Equal("ToPo 43.4 42.9 7.9", both.ToPoData);
            Assert.NotNull(both.WFData);
            // An unknown measurement ID is reported as a fault, and it reaches the client as
            // FaultException.
            Assert.Throws<FaultException>(() => device.GetPatientMeasurement(new MeasurementDataRequestMessage { MeasurementID = "M-0000" }));

            // Of P-100's RIGHT measurements, M-1003 is the newest. Requesting ToPo only leaves
            // WFData null.
            var right = device.GetLatestMeasurementData(new MeasurementLastestDataMessage { PatientID = "P-100", Side = Sides.RIGHT, DataType = enumDataType.ToPo });
            Assert.Equal("M-1003", right.MeasurementID);
            Assert.Null(right.WFData);
            Assert.Equal("ToPo 43.0 42.6 7.8", right.ToPoData);
            // P-200 has no RIGHT measurement, so the stub answers with an empty message marked
            // UNDEFINED instead of a fault.
            var none = device.GetLatestMeasurementData(new MeasurementLastestDataMessage { PatientID = "P-200", Side = Sides.RIGHT, DataType = enumDataType.All });
            Assert.Null(none.MeasurementID);
            Assert.Equal(Sides.UNDEFINED, none.Side);
        }

        [Fact]
        public void DeviceIdVersionsAndErrorTexts()
        {
            Assert.Equal("ZL-20417", device.GetDeviceID());
            Assert.Equal("3.2.1", device.GetSoftwareVersion());
            Assert.Equal("1.4", device.GetProtocolVersion());
            // An error text is looked up by both its number and its language code.
            Assert.Equal("Der Messkopf ist nicht kalibriert.", device.GetErrorMessage("2", "de"));
            // No English entry exists for error 99, so the stub raises a fault.
            Assert.Throws<FaultException>(() => device.GetErrorMessage("99", "en"));
        }
    }
}
