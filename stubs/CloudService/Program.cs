// Stand-in for the cloud web service at service.asmx: answers the SOAP 1.1 (document/literal) calls of a
// SoapHttpClientProtocol such as Magellano.CloudingService.magCloud with the [WebMethod]s of magCloud.cs, on 127.0.0.1.
// ?wsdl gives the service description. The answers are in the namespace of the call.
// Start: mono CloudService.exe <folder> [port]; the program's cloud URL is then http://127.0.0.1:<port>/service.asmx
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Serialization;

static class CloudHost
{
    static void Main(string[] args)
    {
        var service = new CloudService.magCloud(Path.GetFullPath(args[0]));
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{(args.Length > 1 ? args[1] : "8092")}/");
        listener.Start();
        Console.WriteLine($"Cloud service: {args[0]} on {listener.Prefixes.First()}service.asmx");
        while (true)
        {
            var c = listener.GetContext();
            var output = new MemoryStream();
            var utf8 = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            try
            {
                using (var w = XmlWriter.Create(output, utf8))
                    if (c.Request.HttpMethod == "GET")
                    {
                        var wsdl = new ServiceDescriptionReflector();
                        wsdl.Reflect(typeof(CloudService.magCloud), c.Request.Url.GetLeftPart(UriPartial.Path));
                        wsdl.ServiceDescriptions[0].Write(w);
                    }
                    else
                        Call(service, c.Request.InputStream, w);
            }
            catch (Exception ex)
            {
                string message = ex.InnerException?.Message ?? ex.Message;
                Console.WriteLine(message);
                c.Response.StatusCode = 500;
                output = new MemoryStream();
                using (var f = XmlWriter.Create(output, utf8))
                    Envelope(f, () =>
                    {
                        f.WriteStartElement("soap", "Fault", Soap);
                        f.WriteElementString("faultcode", "soap:Server");
                        f.WriteElementString("faultstring", message);
                        f.WriteElementString("detail", "");
                        f.WriteEndElement();
                    });
            }
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.ContentLength64 = output.Length;
            output.WriteTo(c.Response.OutputStream);
            c.Response.Close();
        }
    }

    const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

    static void Envelope(XmlWriter w, Action body)
    {
        w.WriteStartElement("soap", "Envelope", Soap);
        w.WriteStartElement("soap", "Body", Soap);
        body();
        w.WriteEndElement();
        w.WriteEndElement();
    }

    // <Body><Method xmlns=ns><param>..</param>..</Method></Body>  ->  <MethodResponse xmlns=ns><MethodResult>..</MethodResult></MethodResponse>
    static void Call(object service, Stream request, XmlWriter w)
    {
        var doc = new XmlDocument();
        doc.Load(request);
        var call = doc.GetElementsByTagName("Body", Soap)[0].ChildNodes.OfType<XmlElement>().First();
        var method = service.GetType().GetMethod(call.LocalName) ?? throw new Exception("No method " + call.LocalName);
        Console.WriteLine(method.Name);
        var args = method.GetParameters().Select(p => call.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == p.Name) is XmlElement e
            ? (p.ParameterType == typeof(string) ? e.InnerText : Convert.ChangeType(e.InnerText, p.ParameterType, CultureInfo.InvariantCulture))
            : null).ToArray();
        object result = method.Invoke(service, args);
        Envelope(w, () =>
        {
            w.WriteStartElement(call.LocalName + "Response", call.NamespaceURI);
            if (result != null)
                new XmlSerializer(method.ReturnType, new XmlRootAttribute(call.LocalName + "Result") { Namespace = call.NamespaceURI }).Serialize(w, result);
            w.WriteEndElement();
        });
    }
}
