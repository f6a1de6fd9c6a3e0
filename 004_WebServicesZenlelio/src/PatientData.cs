namespace WebServices.Zenlelio {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Zenlelio.PatientData")]
    public interface PatientData {
        
        [System.ServiceModel.OperationContractAttribute(Action="GetMeasurementsList", ReplyAction="GetMeasurementsListReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MeasurementListResponseMessage GetMeasurementsList(MeasurementListRequestMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetPatientMeasurement", ReplyAction="GetPatientMeasurementReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MeasurementDataResponseMessage GetPatientMeasurement(MeasurementDataRequestMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetLatestMeasurementData", ReplyAction="GetLatestMeasurementDataReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MeasurementDataResponseMessage GetLatestMeasurementData(MeasurementLastestDataMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetLatestMeasurement", ReplyAction="GetLatestMeasurementReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MeasurementListResponseMessage GetLatestMeasurement(MeasurementLastestPatientMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetErrorMessage", ReplyAction="GetErrorMessageReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetErrorMessage(string errorNumber, string languageCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="GetDeviceID", ReplyAction="GetDeviceIDReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetDeviceID();
        
        [System.ServiceModel.OperationContractAttribute(Action="GetSoftwareVersion", ReplyAction="GetSoftwareVersionReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetSoftwareVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="GetProtocolVersion", ReplyAction="GetProtocolVersionReply")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetProtocolVersion();
    }
}
