/*
 * Extension helpers for the selection code. They total pump power and current, set envelope type,
 * colour and localized text as envelopes are added, test whether a value falls inside any
 * envelope's axis range, and split or filter calculation messages. They also swap the inner and
 * outer sides of water-to-water grid rows, keep sound data unique per type, and provide Cartesian
 * products, recursive WinForms control walks, Python-style ranges and a JSON converter that
 * accepts one object or an array. Envelope helpers chain together: Add classifies an item by its
 * Tag, appends it, then re-localizes the whole list through the shared resource managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;


using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;

using zentaVio;
using static zentaVio.Generic;



public static class StringExtension {
    /// <summary>
    /// Parses with float.TryParse using the current culture, so "1,5" can pass or fail depending on
    /// the culture; a null string gives false.
    /// </summary>
    public static bool IsNumeric(this string s) {
        return float.TryParse(s, out var _);
    }
}

public static class ListExtensions {

    // -----------------------------------
    // helpers functions for magChiller
    private static ComponentResourceManager rMan_LocMain = new ComponentResourceManager(typeof(valnoLio.LocMain));
    private static ComponentResourceManager rMan_Selection = new ComponentResourceManager(typeof(valnoLio.Selection));


    // pumps
    public static int GetTotalAbsorbedPower(this List<Aldenex.ChillerSelector.pumpData> list) {
        // Null and empty lists both report zero rather than throwing.
        const int result = 0;
        if (list == null) return result;
        if (list.Count == 0) return result;

        return list.Sum(p => p.AbsorbedPower);
    }

    // pumps
    public static double GetTotalCurrent(this List<Aldenex.ChillerSelector.pumpData> list) {
        // Same null and empty handling as GetTotalAbsorbedPower, summing InputCurrent instead.
        const double result = 0;
        if (list == null) return result;
        if (list.Count == 0) return result;

        return list.Sum(p => p.InputCurrent);
    }

   
    // envelopes
    public static void Add(this List<Envelope> list, Envelope item, eCalcWhere mode) {
        
        // Null items are dropped silently, so nothing is added and the list is not re-localized.
        if (item == null) return;

        // Cooling and free cooling share one Tag-to-type/colour table; Heating has its own. Any
        // other mode leaves the item's Type and fill colour as they arrive.
        if (mode == eCalcWhere.Cooling || mode == eCalcWhere.FreeCooling) {

            // Tags are matched exactly and case-sensitively; an unknown tag falls to the last
            // branch, which gives a Standard envelope with the mode's default colour.
            if (item.Tag == "dcp") {
                item.Type = Envelope.EnvelopeType.LowTemperature;
                item.SetFillColor = Envelope.EnvelopeColor.LowTemperature;
            } else if (item.Tag == "xla") {
                item.Type = Envelope.EnvelopeType.LowTemperature;
                item.SetFillColor = Envelope.EnvelopeColor.ExtraLowTemperature;
            } else if (item.Tag == "highNoise") {
                item.Type = Envelope.EnvelopeType.Standard;
                item.SetFillColor = Envelope.EnvelopeColor.Cooling;
            } else if (item.Tag == "lno" || item.Tag == "maxESP" || item.Tag == "lowNoise" || item.Tag == "highTempNoPressure") {
                item.Type = Envelope.EnvelopeType.Standard;
                item.SetFillColor = Envelope.EnvelopeColor.ExtraHighTemperature;
            } else {
                item.Type = Envelope.EnvelopeType.Standard;
                item.SetFillColor = Envelope.EnvelopeColor.Cooling;
            }
        }

        if (mode == eCalcWhere.Heating) {

            if (item.Tag == "dcp") {
                item.Type = Envelope.EnvelopeType.HighTemperature;
                item.SetFillColor = Envelope.EnvelopeColor.HighTemperature;
            } else if (item.Tag == "acs") {
                item.Type = Envelope.EnvelopeType.HighTemperature;
                item.SetFillColor = Envelope.EnvelopeColor.ExtraHighTemperature;

            } else if (item.Tag == "acs dcp" || item.Tag == "dcp acs") {
                item.Type = Envelope.EnvelopeType.HighTemperature;
                item.SetFillColor = Envelope.EnvelopeColor.HyperHighTemperature;
            } else if (item.Tag == "flowControl") {
                item.Type = Envelope.EnvelopeType.LowTemperature;
                item.SetFillColor = Envelope.EnvelopeColor.ExtraLowTemperature;
            } else {
                item.Type = Envelope.EnvelopeType.Standard;
                item.SetFillColor = Envelope.EnvelopeColor.Heating;
            }
        }

        list.Add(item);
        // The whole list is re-localized after each add, because some items rewrite the "std"
        // item's description, as described in Localize.
        list.Localize();
    }

    public static void AddRange(this List<Envelope> list, Envelope[] items, eCalcWhere mode) {
        if (items == null) return;

        // Each item goes through the single-item Add, so a list of n items is re-localized n times
        // and null entries are skipped.
        foreach (Envelope item in items) list.Add(item, mode);
    }

    public static void Localize(this List<Envelope> list, string language = null) {

        // Defaults to the session's application language. This culture is built outside the try,
        // so only an explicit language argument gets the "en" fallback when its name is invalid.
        System.Globalization.CultureInfo cInfo = new System.Globalization.CultureInfo(MySession.Current.oLang.Application);

        if (language != null)
            try { cInfo = new System.Globalization.CultureInfo(language); } catch { cInfo = new System.Globalization.CultureInfo("en"); }


        foreach (Envelope item in list) {

            // Only LocalizationTag drives the text here; the Tag used by Add is a separate
            // property.
            if (item != null && !string.IsNullOrEmpty(item.LocalizationTag)) {

                if (item.LocalizationTag == "dcp") {
                    item.Description = rMan_LocMain.GetString("Envelope_dcp", cInfo);
                } else if (item.LocalizationTag == "acs") {
                    item.Description = rMan_LocMain.GetString("Envelope_acs", cInfo);
                } else if (item.LocalizationTag == "acs dcp" || item.LocalizationTag == "dcp acs") {
                    item.Description = rMan_LocMain.GetString("Envelope_acs", cInfo) + " + " + rMan_LocMain.GetString("Envelope_dcp", cInfo);
                } else if (item.LocalizationTag == "xla") {
                    item.Description = rMan_LocMain.GetString("Envelope_xla", cInfo);
                } else if (item.LocalizationTag == "highNoise") {
                    item.Description = rMan_LocMain.GetString("Envelope_highNoise", cInfo);
                } else if (item.LocalizationTag == "lowNoise") {
                    item.Description = rMan_LocMain.GetString("Envelope_std", cInfo);
                } else if (item.LocalizationTag == "lowTemp") {
                    item.Description = rMan_LocMain.GetString("Envelope_lowTemp", cInfo);
                } else if (item.LocalizationTag == "lowTemp dcp") {
                    item.Description = rMan_LocMain.GetString("Envelope_lowTemp", cInfo) + " + " + rMan_LocMain.GetString("Envelope_dcp", cInfo);
                } else if (item.LocalizationTag == "lno") {
                    item.Description = rMan_LocMain.GetString("Envelope_lno", cInfo);
                    // An "lno", "maxESP" or "highTempNoPressure" item also relabels the list's
                    // "std" item. Order does not matter: if "std" is visited first, it gets
                    // Envelope_std from the whitespace branch and is overwritten here later; if
                    // visited after, its description is no longer blank, so the last branch leaves
                    // it alone.
                    if (list.Exists(e => e.LocalizationTag == "std"))
                        list.Find(e => e.LocalizationTag == "std").Description = rMan_LocMain.GetString("Envelope_lno_full", cInfo);
                } else if (item.LocalizationTag == "maxESP") {
                    item.Description = rMan_LocMain.GetString("Envelope_EspMax", cInfo);
                    if (list.Exists(e => e.LocalizationTag == "std"))
                        list.Find(e => e.LocalizationTag == "std").Description = rMan_LocMain.GetString("Envelope_EspMin", cInfo);
                } else if (item.LocalizationTag == "ask") {
                    item.Description = rMan_Selection.GetString("ContactCompany", cInfo);
                } else if (item.LocalizationTag == "highTempNoPressure") {
                    item.Description = rMan_LocMain.GetString("Envelope_EspZero", cInfo);
                    if (list.Exists(e => e.LocalizationTag == "std"))
                        list.Find(e => e.LocalizationTag == "std").Description = rMan_LocMain.GetString("Envelope_EspAny", cInfo);
                } else if(item.LocalizationTag == "flowControl") {
                    item.Description = rMan_LocMain.GetString("Envelope_flowControl", cInfo);

                } else if (string.IsNullOrWhiteSpace(item.Description)) {
                    item.Description = rMan_LocMain.GetString("Envelope_std", cInfo);
                }
            }
        }
    }

    /// <summary>
    /// True when at least one non-null envelope's [MinX, MaxX] contains the value, bounds included.
    /// For example, envelopes spanning 5–15 and 10–20 with value 17 give true via the second. An
    /// empty list gives false.
    /// </summary>
    public static bool IsInRangeOfXaxis(this List<Envelope> list, float value) {

        const bool covered = true;
        bool result = false;

        foreach (Envelope envelope in list) {
            if (envelope != null && value >= envelope.MinX() && value <= envelope.MaxX())
                result |= covered;

        }

        return result;
    }

    /// <summary>
    /// Same rule as IsInRangeOfXaxis, applied to MinY/MaxY.
    /// </summary>
    public static bool IsInRangeOfYaxis(this List<Envelope> list, float value) {

        const bool covered = true;
        bool result = false;

        foreach (Envelope envelope in list) {
            if (envelope != null && value >= envelope.MinY() && value <= envelope.MaxY())
                result |= covered;


        }
        
        return result;
    }


    // errors and warnings
    public static List<CalculationMessage> GetErrors(this List<CalculationMessage> list) {
        // Errors are every message whose IsWarning is false, so GetErrors and GetWarnings split
        // the list with no overlap and nothing left out.
        List<CalculationMessage> errors = new List<CalculationMessage>();

        foreach (var message in list)
            if (!message.IsWarning) errors.Add(message);

        return errors;
    }

    public static List<CalculationMessage> GetWarnings(this List<CalculationMessage> list) {
        List<CalculationMessage> warnings = new List<CalculationMessage>();

        foreach (var message in list)
            if (message.IsWarning) warnings.Add(message);

        return warnings;
    }

    /// <summary>
    /// Removes duplicates preserving order
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static List<CalculationMessage> RemoveDuplicates(this List<CalculationMessage> list) {
        // Duplicates are judged by CalculationMessage's Equals and GetHashCode; a new list is
        // returned and the input is untouched.
        return new HashSet<CalculationMessage>(list).ToList();
    }

    /// <summary>
    /// Véritifes whether there are errors (in which case it returns true)
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static bool HasErrors(this List<CalculationMessage> list) {
        bool result = false;

        foreach (var message in list)
            if (!message.IsWarning) result = true;

        return result;
    }

    /// <summary>
    /// Verifies whether there are warnings (in which case it returns true)
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static bool HasWarnings(this List<CalculationMessage> list) {
        bool result = false;

        foreach (var message in list)
            if (message.IsWarning) result = true;

        return result;
    }



    /// <summary>
    /// Builds new rows rather than changing the input. Shared results are carried over, and every
    /// inner water, drop, head, fouling and glycol field trades places with its outer counterpart,
    /// so calling it twice restores the original layout.
    /// </summary>
    public static List<WaterToWaterGridRow> SwapExchangers(this List<WaterToWaterGridRow> rows) {

        List<WaterToWaterGridRow> newRows = new List<WaterToWaterGridRow>();

        foreach (var row in rows) {
            WaterToWaterGridRow nRow = new WaterToWaterGridRow();

            nRow.Load = row.Load;
            nRow.Weight = row.Weight;
            nRow.Capacity = row.Capacity;
            nRow.Power = row.Power;
            nRow.EER = row.EER;
            nRow.Hide = row.Hide;
            nRow.Cycling = row.Cycling;

            nRow.OuterWaterIn = row.InnerWaterIn;
            nRow.OuterWaterOut = row.InnerWaterOut;
            nRow.OuterWaterFlow = row.InnerWaterFlow;
            nRow.OuterWaterDt = row.InnerWaterDt;

            nRow.OuterDrops = row.InnerDrops;
            nRow.OuterHeads = row.InnerHeads;
            nRow.OuterFouling = row.InnerFouling;
            nRow.OuterGlycol = row.InnerGlycol;
            nRow.OuterGlycolType = row.InnerGlycolType;

            nRow.InnerWaterIn = row.OuterWaterIn;
            nRow.InnerWaterOut = row.OuterWaterOut;
            nRow.InnerWaterFlow = row.OuterWaterFlow;
            nRow.InnerWaterDt = row.OuterWaterDt;

            nRow.InnerDrops = row.OuterDrops;
            nRow.InnerHeads = row.OuterHeads;
            nRow.InnerFouling = row.OuterFouling;
            nRow.InnerGlycol = row.OuterGlycol;
            nRow.InnerGlycolType = row.OuterGlycolType;

            newRows.Add(nRow);
        }

        return newRows;
    }

    public static SoundData Get(this List<SoundData> list, SoundData.SoundTypes type) {
        // Returns the first entry of the requested type, or null when none exists.
        return list.FirstOrDefault(x => x.Type == type);
    }

    public static List<SoundData> OrderBy(this List<SoundData> list) {
        // The lambda makes this resolve to LINQ's OrderBy, not to this method. Entries are sorted
        // by the numeric order of their Type enum, ties keep their order, and a new list is
        // returned.
        return list.OrderBy(x => x.Type).ToList();
    }
    /// <summary>
    /// adds a value to the list only if it does not alread exist
    /// </summary>
    /// <param name="list">list</param>
    /// <param name="newElement">element to add</param>
    /// <returns>true if value was added, false otherwise </returns>
    public static bool AddUnique(this List<SoundData> list, SoundData newElement) {
        // Rejects null, zero power, an empty spectrum and a type already in the list. Together
        // with the Type check below, this keeps at most one entry per sound type.
        if (newElement == null)
            return false;

        if (newElement.Power == 0)
            return false;

        if (newElement.Spectrum.IsEmpty())
            return false;

        var alreadyExists = list.Any(x => x.Type == newElement.Type);

        if (!alreadyExists) {
            list.Add(newElement);
            return true;
        }

        return false;
    }


    /// <summary>
    /// Lazy and order-preserving: the first element with each key is yielded and later ones are
    /// skipped. Keys use the default equality of TKey.
    /// </summary>
    public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
        HashSet<TKey> seenKeys = new HashSet<TKey>();

        foreach (TSource element in source)
            if (seenKeys.Add(keySelector(element)))
                yield return element;

    }
}




public static class Extensions {

    // https://codereview.stackexchange.com/questions/67709/efficient-cartesian-product-in-c-sharp
    public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences) {
        // The seed holds one empty tuple. Each input sequence extends every partial tuple by each
        // of its items, so {1,2} × {a,b} gives (1,a),(1,b),(2,a),(2,b). No input sequences give
        // one empty tuple, and any empty input gives none. Evaluation is deferred.
        IEnumerable<IEnumerable<T>> emptyProduct = new[] { Enumerable.Empty<T>() };

        return sequences.Aggregate(
        emptyProduct,
        (accumulator, sequence) =>
           from accseq in accumulator
           from item in sequence
           select accseq.Concat(new[] { item })
        );
    }
}


public static class ControlExtensions {

    public static IEnumerable<Control> FlattenChildren<T>(this Control control) {
        // Yields every descendant that is a T, typed as Control. Since every element already is a
        // Control, the cast cannot fail.
        return control.FlattenChildren().OfType<T>().Cast<Control>();
    }
    public static IEnumerable<Control> FlattenChildren(this Control control) {
        var children = control.Controls.Cast<Control>();

        // Recursive. Each child's descendants come before the direct children in the result, so
        // deeper controls are listed first.
        return children.SelectMany(c => c.FlattenChildren()).Concat(children);
    }

   
}


/// <summary>
/// Extension methods that add some functions equivalent to those of Python
/// </summary>
public static class EnumerableUtilities {

    /// <summary>
    /// Generates a sequence of integral numbers within a specified range.
    /// </summary>
    /// <param name="start">The value of the first integer in the sequence.</param>
    /// <param name="stop">The value of the integer after the last integer in the sequence.</param>
    /// <param name="step">The step by which to move between ints</param>
    /// <returns>A sequence that contains a range of sequential integral numbers.</returns>
    /// <exception cref="ArgumentException">step cannot be zero.</exception>
    public static IEnumerable<int> Range(int start, int stop, int step = 1) {

        // Because this is an iterator, the exception is raised only when enumeration starts, not
        // at the call.
        if (step == 0)
            throw new ArgumentException("Parameter step cannot equal zero.");

        // Stop is excluded, and a step pointing away from stop yields nothing. For example,
        // Range(10, 0, -3) gives 10, 7, 4, 1, and Range(0, 10, -1) is empty.
        if (start < stop && step > 0)
            for (int i = start; i < stop; i += step)
                yield return i;

        else if (start > stop && step < 0)
            for (int i = start; i > stop; i += step)
                yield return i;
    }


    /// <summary>
    /// Generates a sequence of floating point numbers within a specified range.
    /// </summary>
    /// <param name="start">The value of the first integer in the sequence.</param>
    /// <param name="stop">The value of the integer after the last integer in the sequence.</param>
    /// <param name="step">The step by which to move between ints</param>
    /// <returns>A sequence that contains a range of sequential floating point numbers.</returns>
    /// <exception cref="ArgumentException">step cannot be zero.</exception>
    public static IEnumerable<double> Range(double start, double stop, double step = 1) {

        if (step == 0)
            throw new ArgumentException("Parameter step cannot equal zero.");

        // Values are running sums, so rounding accumulates. Stepping 0.1 from 0 to 1 reaches a sum
        // just under 1, which is also yielded.
        if (start < stop && step > 0)
            for (double i = start; i < stop; i += step)
                yield return i;

        else if (start > stop && step < 0)
            for (double i = start; i > stop; i += step)
                yield return i;
    }

    /// <summary>
    /// Generates a sequence of integral number from 0 to stop
    /// </summary>
    /// <param name="stop">The value of the integer after the last integer in the sequence.</param>
    /// <returns>A sequence that contains a range of sequential integral numbers.</returns>
    public static IEnumerable<int> Range(int stop) {
        return Range(0, stop, 1);
    }

    /// <summary>
    /// Generates a sequence of floating point number from 0 to stop
    /// </summary>
    /// <param name="stop">The value of the integer after the last integer in the sequence.</param>
    /// <returns>A sequence that contains a range of sequential floating point numbers.</returns>
    public static IEnumerable<double> Range(double stop) {
        // The int arguments widen to double, so this calls the double overload: 0, 1, 2 … below
        // stop.
        return Range(0, stop, 1);
    }



}

public class SingleOrArrayConverter<T> : Newtonsoft.Json.JsonConverter {

    public override bool CanConvert(Type objectType) {
        // Only the exact List<T> type matches; subclasses and other collection types are not
        // handled by this converter.
        return objectType == typeof(List<T>);
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer) {

        List<T> result = new List<T>();

        // A JSON null becomes an empty list, never a null one.
        if (reader.TokenType == Newtonsoft.Json.JsonToken.Null) return result;

        var token = Newtonsoft.Json.Linq.JToken.Load(reader);

        // An array maps to a list, a single object to a one-item list, and any other token such as
        // a string or number to an empty list.
        if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
            result = token.ToObject<List<T>>(serializer);
        else if (token.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
            var value = token.ToObject<T>(serializer);

            if (value != null) result.Add(value);
        }

        return result;
    }

    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) {

        // Always writes an array, even for one item; a null list is written as [].
        List<T> values = (List<T>)value;

        writer.WriteStartArray();

        if (values != null)
            foreach (var v in values)
                serializer.Serialize(writer, v);


        writer.WriteEndArray();
    }
}
