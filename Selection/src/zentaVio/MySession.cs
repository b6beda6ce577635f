using System;
using System.Globalization;

namespace zentaVio
{
    /// <summary>The state of the running session: user, measure systems, languages and display switches.</summary>
    public class MySession
    {
        public static MySession Current { get; } = new MySession();

        /// <summary>The measure system of the program's screens and documents.</summary>
        public Generic.MeasureSystem AppSystem = new Generic.MeasureSystem();
        /// <summary>The measure system the user customizes (Options).</summary>
        public Generic.MeasureSystem UserSystem = new Generic.MeasureSystem(Generic.MeasureSystems.UserDefined);
        public SessionUser User = new SessionUser();
        public Generic.LanguageObject oLang = new Generic.LanguageObject();

        public bool SuperUser;
        public bool showOOP;
        public bool forceHTML;
        /// <summary>The EN 14511 edition the data are declared to.</summary>
        public Aldenex.ChillerSelector.Calculator.CalculationRules whichEN14511 = Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2022;

        public string DecimalSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public string ThousandSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
    }

    /// <summary>The user of the session, as the login server describes it; Level gives the role.</summary>
    public class SessionUser
    {
        public static class SessionUserLevels
        {
            public const int Not_Logged = 0, Sede = 1, Funzionario = 2, Agente = 3, Distributore = 4, Sat = 5, Certificatore = 6,
                Eurovent = 7, AHRI = 8, SSP = 9, STC = 10, SPRG = 11, Web = 12, Privato = 13, Cliente = 14;
        }

        public int ID;
        int level;
        /// <summary>The role; while impersonating, a level set from outside (the profile reloaded) is the own one, kept for "reset".</summary>
        public int Level { get => level; set { if (ownLevel < 0) level = value; else ownLevel = value; } }
        public string Email = "", Password = "", Name = "", Surname = "", Company = "", City = "", Country = "";
        public bool isLogged, ShowIndexes;
        int ownLevel = -1;

        public void Reset()
        {
            ID = level = 0; ownLevel = -1;
            Email = Password = Name = Surname = Company = City = Country = "";
            isLogged = ShowIndexes = false;
        }

        /// <summary>Works as a user of another role ("sede", "agente", ..., "any"); "reset" goes back to the own role.</summary>
        public bool Impersonate(string role)
        {
            int level;
            switch (role)
            {
                case "sprg": level = SessionUserLevels.SPRG; break;
                case "ssp": level = SessionUserLevels.SSP; break;
                case "stc": level = SessionUserLevels.STC; break;
                case "sede": level = SessionUserLevels.Sede; break;
                case "agente": level = SessionUserLevels.Agente; break;
                case "sat": level = SessionUserLevels.Sat; break;
                case "distributore": level = SessionUserLevels.Distributore; break;
                case "ahri": level = SessionUserLevels.AHRI; break;
                case "eurovent": level = SessionUserLevels.Eurovent; break;
                case "any": level = SessionUserLevels.Cliente; break;
                case "reset": if (ownLevel < 0) return false; this.level = ownLevel; ownLevel = -1; return true;
                default: return false;
            }
            if (ownLevel < 0) ownLevel = this.level;
            this.level = level;
            return true;
        }

        public bool isMe() => Level == SessionUserLevels.Sede;
        public bool IsFunzionario() => Level == SessionUserLevels.Funzionario || isMe() || isSSP() || isSTC() || isSPRG();
        public bool IsAgente() => Level == SessionUserLevels.Agente;
        public bool IsDistributore() => Level == SessionUserLevels.Distributore;
        public bool IsSat() => Level == SessionUserLevels.Sat;
        public bool IsCertificatore() => Level == SessionUserLevels.Certificatore;
        public bool IsEurovent() => Level == SessionUserLevels.Eurovent;
        public bool IsAHRI() => Level == SessionUserLevels.AHRI;
        public bool isSSP() => Level == SessionUserLevels.SSP;
        public bool isSTC() => Level == SessionUserLevels.STC;
        public bool isSPRG() => Level == SessionUserLevels.SPRG;
    }
}
