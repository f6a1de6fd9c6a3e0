namespace WebServices.Zenlelio {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zenlelio.de/iprofiler/2007/response/mdrm")]
    public enum Sides {
        
        RIGHT,
        
        LEFT,
        
        UNDEFINED,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="ipr")]
    public enum enumDataType {
        
        All,
        
        WF,
        
        ToPo,
        
        WF_ToPo,
    }
}
