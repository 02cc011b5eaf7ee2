using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using NationalInstruments.TestStand.Interop.API;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using MESConnection;
using TMS.Client.API;

[assembly: System.Reflection.AssemblyTitle("TMS.Client.API")]
[assembly: System.Reflection.AssemblyCompany("Facebook")]
[assembly: System.Reflection.AssemblyProduct("TMS.Client.API")]
[assembly: System.Reflection.AssemblyCopyright("Copyright © 2016")]
[assembly: System.Reflection.AssemblyDescription("API interface to Facebook TMS, including ShopFlow functions")]
[assembly: System.Runtime.InteropServices.ComVisibleAttribute(false)]
[assembly: System.Runtime.InteropServices.GuidAttribute("6af2f63d-1a22-4fb7-a3c6-bd60f981cc62")]
[assembly: System.Reflection.AssemblyVersionAttribute("1.0.0.0")]
[assembly: System.Reflection.AssemblyFileVersionAttribute("1.0.0.0")]

namespace TMS.Client.API.ShopFlow.Torlato
{
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://localhost/Tester.WebService/WebService")]
    public enum TestDataType
    {
        sRGB,
        AdobeRGB,
        GrayTracking,
        Gamma,
        Color,
        Brightness,
        sRGB_X,
        sRGB_Y,
        Adobe_X,
        Adobe_Y,
    }
}
