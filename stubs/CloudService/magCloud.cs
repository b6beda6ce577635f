// Stand-in for the cloud web service (service.asmx) that Magellano.CloudingService.magCloud calls (served by Program.cs):
// it keeps the selections it is sent in a folder, one JSON file each in a folder per user e-mail, and lists, returns
// and deletes them. The password is not checked (the sign-in service is not rebuilt). A file "maximum" in the folder
// sets how many selections a user may keep (100 without it).
using System;
using System.IO;
using System.Linq;
using System.Web.Services;
using Newtonsoft.Json;

namespace CloudService
{
    public class Selection
    {
        public int ID;
        public DateTime Date;
        public string Version, SubType, UnitCode, Catalog, CommercialCode, Description, Data;
    }

    [WebService(Namespace = "http://tempuri.org/")]
    public class magCloud
    {
        readonly string Folder;

        public magCloud(string folder) => Folder = folder;

        string UserFolder(string email) =>
            Directory.CreateDirectory(Path.Combine(Folder, string.Concat(email.Split(Path.GetInvalidFileNameChars())).ToLowerInvariant())).FullName;

        Selection[] Read(string email) => Directory.GetFiles(UserFolder(email), "*.json")
            .Select(f => JsonConvert.DeserializeObject<Selection>(File.ReadAllText(f))).OrderBy(s => s.ID).ToArray();

        [WebMethod]
        public int AddSelection(string email, string password, string version, string subType, string unitCode, string catalog, string commercialCode, string description, string data)
        {
            var all = Read(email);
            if (all.Length >= GetMaximumSpace(email, password))
                return -1;
            var sel = new Selection { ID = all.Select(s => s.ID).DefaultIfEmpty().Max() + 1, Date = DateTime.Now, Version = version, SubType = subType,
                UnitCode = unitCode, Catalog = catalog, CommercialCode = commercialCode, Description = description, Data = data };
            File.WriteAllText(Path.Combine(UserFolder(email), sel.ID + ".json"), JsonConvert.SerializeObject(sel));
            return sel.ID;
        }

        // The user's selections as a JSON array of Selection, without their data.
        [WebMethod]
        public string GetAvailableSelections(string email, string password) => JsonConvert.SerializeObject(Read(email)
            .Select(s => new { s.ID, s.Date, s.Version, s.SubType, s.UnitCode, s.Catalog, s.CommercialCode, s.Description }));

        [WebMethod]
        public string GetSelection(string email, string password, int id) => Read(email).FirstOrDefault(s => s.ID == id)?.Data;

        [WebMethod]
        public bool DeleteSelection(string email, string password, int id)
        {
            string file = Path.Combine(UserFolder(email), id + ".json");
            if (!File.Exists(file))
                return false;
            File.Delete(file);
            return true;
        }

        [WebMethod]
        public int GetSelectionsNumber(string email, string password) => Read(email).Length;

        [WebMethod]
        public long GetMaximumSpace(string email, string password)
        {
            string max = Path.Combine(Folder, "maximum");
            return File.Exists(max) ? long.Parse(File.ReadAllText(max).Trim()) : 100;
        }
    }
}
