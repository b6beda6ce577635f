// Stand-in for the cloud web service (service.asmx) that Magellano.CloudingService.magCloud calls (served by Program.cs):
// it keeps the selections it is sent in a folder, one file each in a folder per user e-mail, and lists, returns and
// deletes them. The password is not checked (the sign-in service is not rebuilt). A file "maximum" in the folder sets
// how many selections a user may keep (100 without it).
using System;
using System.IO;
using System.Linq;
using System.Web.Services;
using System.Xml.Serialization;

namespace CloudService
{
    public class Selection
    {
        public int ID;
        public DateTime Date;
        public string Version, SubType, Technology, Catalog, CommercialCode, Description, Data;
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class magCloud
    {
        static readonly XmlSerializer xml = new XmlSerializer(typeof(Selection));
        readonly string Folder;

        public magCloud(string folder) => Folder = folder;

        string UserFolder(string user)
        {
            string dir = Path.Combine(Folder, string.Concat(user.Split(Path.GetInvalidFileNameChars())).ToLowerInvariant());
            Directory.CreateDirectory(dir);
            return dir;
        }

        Selection[] Read(string user) => Directory.GetFiles(UserFolder(user), "*.xml")
            .Select(f => { using (var s = File.OpenRead(f)) return (Selection)xml.Deserialize(s); }).OrderBy(s => s.ID).ToArray();

        [WebMethod]
        public int AddSelection(string user, string password, string version, string subType, string technology, string catalog, string commercialCode, string description, string data)
        {
            var all = Read(user);
            if (all.Length >= GetMaximumSpace(user, password))
                return -1;
            var sel = new Selection { ID = all.Select(s => s.ID).DefaultIfEmpty().Max() + 1, Date = DateTime.Now, Version = version, SubType = subType,
                Technology = technology, Catalog = catalog, CommercialCode = commercialCode, Description = description, Data = data };
            using (var s = File.Create(Path.Combine(UserFolder(user), sel.ID + ".xml")))
                xml.Serialize(s, sel);
            return sel.ID;
        }

        // The user's selections of a sub type (all of them for an empty one), without their data.
        [WebMethod]
        public Selection[] GetAvailableSelections(string user, string password, string subType)
        {
            var list = Read(user).Where(s => string.IsNullOrEmpty(subType) || s.SubType == subType).ToArray();
            foreach (var s in list)
                s.Data = null;
            return list;
        }

        [WebMethod]
        public string GetSelection(string user, string password, int id) => Read(user).FirstOrDefault(s => s.ID == id)?.Data;

        [WebMethod]
        public bool DeleteSelection(string user, string password, int id)
        {
            string file = Path.Combine(UserFolder(user), id + ".xml");
            if (!File.Exists(file))
                return false;
            File.Delete(file);
            return true;
        }

        [WebMethod]
        public int GetSelectionsNumber(string user, string password) => Read(user).Length;

        [WebMethod]
        public int GetMaximumSpace(string user, string password)
        {
            string max = Path.Combine(Folder, "maximum");
            return File.Exists(max) ? int.Parse(File.ReadAllText(max).Trim()) : 100;
        }
    }
}
