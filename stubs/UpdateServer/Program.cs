// Stand-in for the update server that Updater.cs calls (foo.asp, dbVersions.json and the files it downloads), and for
// the sign-in (ping.asp, gus.asp) and alert (aab.asp) services that Common.cs and MainForm.Startup.cs call.
// It serves a folder of this machine on 127.0.0.1 and answers from what the folder holds:
//   app/<version>/<setup>.msi  the application versions (the highest is offered)
//   doc/docTable.edb           the documentation table;  doc/<folder>/<file>: the documents
//   db/<version>/<name>.zip    the databases, each zip holding <name>.edb (the highest version of each is offered)
//   status                     optional: the answer word to foo.asp (busy, stop, skip, force); "run" without it
// and, for the sign-in and alert services the program reaches through its own settings (Magellano_Login, Magellano_Alerts):
//   ping.asp                   answers 1 (the connection check)
//   users/<mail>               a registered user: line 1 the password, line 2 the profile line gus.asp answers
//                              (id|name|surname|company|city|country|mail|level[|extras]); a wrong password gets nothing
//   alert                      optional: the alert aab.asp answers (Style|Message); nothing without it
// Start: mono UpdateServer.exe <folder> [port]; the program's update URL is then http://127.0.0.1:<port>/
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

static class UpdateServer
{
    static string root;

    static void Main(string[] args)
    {
        root = Path.GetFullPath(args[0]);
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{(args.Length > 1 ? args[1] : "8091")}/");
        listener.Start();
        Console.WriteLine($"Update server: {root} on {listener.Prefixes.First()}");
        while (true)
        {
            var c = listener.GetContext();
            try { Answer(c); }
            catch (Exception ex) { c.Response.StatusCode = 500; Console.WriteLine(ex.Message); }
            c.Response.Close();
        }
    }

    static void Answer(HttpListenerContext c)
    {
        string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/');
        string site = $"http://{c.Request.Url.Authority}/";
        Console.WriteLine(c.Request.HttpMethod + " /" + path);
        if (path == "foo.asp")
        {
            // ask: user|fingerprint|system|app, doc, both or check|version; the answer: status|setup|doc table|doc list|version
            try { Console.WriteLine("  ask: " + Encoding.GetEncoding(28591).GetString(Convert.FromBase64String(c.Request.QueryString["ask"].Replace(' ', '+')))); }
            catch { Console.WriteLine("  ask: " + c.Request.QueryString["ask"]); }
            var app = Latest("app", d => Directory.GetFiles(d, "*.msi").Any());
            string status = File.Exists(Path.Combine(root, "status")) ? File.ReadAllText(Path.Combine(root, "status")).Trim() : "run";
            string setup = app == null ? "" : site + "app/" + Path.GetFileName(app) + "/" + Path.GetFileName(Directory.GetFiles(app, "*.msi")[0]);
            string answer = string.Join("|", status, setup, site + "doc/docTable.edb", site + "docs.xml", app == null ? "0.0.0.0" : Path.GetFileName(app));
            Send(c, Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.GetEncoding(28591).GetBytes(answer))));
        }
        else if (path == "ping.asp")
            Send(c, Encoding.ASCII.GetBytes("1"));
        else if (path == "gus.asp")
        {
            // the POSTed form: mail=...&pass=..., each escaped
            var form = new StreamReader(c.Request.InputStream).ReadToEnd().Split('&').Select(kv => kv.Split('='))
                .ToDictionary(kv => kv[0], kv => Uri.UnescapeDataString(kv.Length > 1 ? kv[1] : ""));
            string user = Path.Combine(root, "users", Path.GetFileName(form["mail"]));
            var lines = File.Exists(user) ? File.ReadAllLines(user) : new string[0];
            bool known = lines.Length > 1 && lines[0] == form["pass"];
            Console.WriteLine("  sign-in: " + form["mail"] + (known ? " accepted" : " refused"));
            Send(c, Encoding.UTF8.GetBytes(known ? lines[1] : ""));
        }
        else if (path == "aab.asp")
        {
            string alert = Path.Combine(root, "alert");
            Send(c, Encoding.ASCII.GetBytes(File.Exists(alert) ? Convert.ToBase64String(Encoding.GetEncoding(28591).GetBytes(File.ReadAllText(alert).Trim())) : ""));
        }
        else if (path == "dbVersions.json")
        {
            string db = Path.Combine(root, "db");
            var names = Directory.Exists(db) ? Directory.GetDirectories(db).SelectMany(d => Directory.GetFiles(d, "*.zip")).Select(Path.GetFileName).Distinct() : Enumerable.Empty<string>();
            var latest = names.Select(n => (name: n, folder: Latest("db", d => File.Exists(Path.Combine(d, n))))).Where(x => x.folder != null);
            var json = new JObject { ["folder"] = site + "db/", ["databases"] = new JArray(latest.Select(x =>
                new JObject { ["name"] = x.name, ["version"] = Path.GetFileName(x.folder) })) };
            Send(c, Encoding.UTF8.GetBytes(json.ToString()));
        }
        else if (path == "docs.xml")
        {
            // The documents list as Updater reads it into a DataSet: Documents.BaseUrl and File (Path, Type, Size, Modified).
            var files = Directory.GetDirectories(Path.Combine(root, "doc")).SelectMany(Directory.GetFiles);
            var list = new XElement("Magellano", new XElement("Documents", new XElement("BaseUrl", site + "doc/")),
                files.Select(f => new XElement("File",
                    new XElement("Path", Path.GetFileName(Path.GetDirectoryName(f)) + "/" + Path.GetFileName(f)),
                    new XElement("Type", DocType(Path.GetFileName(Path.GetDirectoryName(f)))),
                    new XElement("Size", new FileInfo(f).Length),
                    new XElement("Modified", File.GetLastWriteTimeUtc(f).ToFileTimeUtc()))));
            Send(c, Encoding.UTF8.GetBytes(list.ToString()));
        }
        else
        {
            // db/<name>: the highest version that holds it; anything else: the file at that path.
            string file = path.StartsWith("db/") && path.Count(ch => ch == '/') == 1
                ? Path.Combine(Latest("db", d => File.Exists(Path.Combine(d, path.Substring(3)))) ?? root, path.Substring(3))
                : Path.GetFullPath(Path.Combine(root, path));
            if (file.StartsWith(root) && File.Exists(file))
                Send(c, File.ReadAllBytes(file));
            else
                c.Response.StatusCode = 404;
        }
    }

    // The folder under root/kind named by the highest version among those that match.
    static string Latest(string kind, Func<string, bool> match)
    {
        string dir = Path.Combine(root, kind);
        return !Directory.Exists(dir) ? null : Directory.GetDirectories(dir)
            .Where(d => Version.TryParse(Path.GetFileName(d), out _) && match(d))
            .OrderByDescending(d => Version.Parse(Path.GetFileName(d))).FirstOrDefault();
    }

    // Document types as Updater counts them (1 sheets, 2 accessories, 3 books, 4 drawings, 5 BIM), by the folder
    // names MainForm.DeleteDocumentationFolders gives each; the other folders are books.
    static string DocType(string folder) =>
        folder == "schede" ? "1" : folder == "accex" ? "2" : folder == "dwg" ? "4" : folder == "bim" ? "5" : "3";

    static void Send(HttpListenerContext c, byte[] body)
    {
        c.Response.ContentLength64 = body.Length;
        c.Response.OutputStream.Write(body, 0, body.Length);
    }
}
