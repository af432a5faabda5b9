/*
 * Converts surf-spot forecast data between business objects and two serialized forms. The JSON
 * types pack each swell or weather record into one semicolon-joined string, with epoch dates and
 * invariant-culture numbers. SurfSpotDataJson.FromBO and ToBO walk the spot, each swell and each
 * weather flow, and hand each one to that type's own FromBO or ToBO. SurfSpotDataSerializer2000
 * writes a line-based text format: a [Version] header, a [Spot] line, then for each swell and
 * weather flow a bracketed header line followed by item lines. Each header carries a reference
 * date and an item count, item dates are stored as whole-hour offsets from that reference, and the
 * reader must consume exactly the counted lines after each header.
 */
using Obviria.Charting;
using ReefExplorer;
using Obviria.Core;
using System.Globalization;
using Obviria.BusinessObjects;

namespace Obviria.WidgetImageFactory;

/// <summary>
/// Transfer shape for a Swell in which each SwellItem is flattened to a single string, which keeps
/// the serialized form compact.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class SwellJson {

    public Swell.SwellType Type { get; set; }
    public int SmoothOrder { get; set; }
    public int DataModelFID { get; set; }
    /// <summary>
    /// Each entry holds one item, with fields in the order written by FromBO and expected by ToBO.
    /// </summary>
    public List<string> Items { get; set; }


    /// <summary>
    /// A null Swell yields null, which lets SurfSpotDataJson.FromBO pass an absent
    /// MixedSwellFiltered through without a check.
    /// </summary>
    public static SwellJson FromBO(Swell bo) {
        if (bo == null)
            return null;
        SwellJson swellParsed = new SwellJson() { DataModelFID = bo.DataModelFID, SmoothOrder = bo.SmoothOrder, Type = bo.Type };
        swellParsed.Items = new List<string>();
        foreach (SwellItem item in bo) {
            // Only eight fields are written: model FID, date epoch, production epoch, Hs, Dir, Tp,
            // Dir1, Tp1. For example, an item with FID 3, Hs 1.5 and Dir 270 starts with "3;", and
            // its wave part reads "1.5;270;…".
            string line = $"{item.DataModelFID};{SuperDate.ToEpochFast(item.Date)};{SuperDate.ToEpochFast(item.ProductionDate)};{item.Hs.ToString(CultureInfo.InvariantCulture)};{item.Dir.ToString(CultureInfo.InvariantCulture)};{item.Tp.ToString(CultureInfo.InvariantCulture)};{item.Dir1.ToString(CultureInfo.InvariantCulture)};{item.Tp1.ToString(CultureInfo.InvariantCulture)}";
            swellParsed.Items.Add(line);
        }
        return swellParsed;
    }

    /// <summary>
    /// Parses each line by position, so a line with fewer than eight fields throws
    /// IndexOutOfRangeException, and a non-numeric field throws FormatException.
    /// </summary>
    public Swell ToBO() {

        Swell swell = new Swell(DataModelFID, Type, SmoothOrder);
        foreach (string line in Items) {
            string[] fields = line.Split(';');
            int dataModelFID = int.Parse(fields[0], CultureInfo.InvariantCulture);
            DateTime date = SuperDate.EpochToDateTime(long.Parse(fields[1], CultureInfo.InvariantCulture));
            DateTime prod = SuperDate.EpochToDateTime(long.Parse(fields[2], CultureInfo.InvariantCulture));
            float hs = float.Parse(fields[3], CultureInfo.InvariantCulture);
            float dir = float.Parse(fields[4], CultureInfo.InvariantCulture);
            float tp = float.Parse(fields[5], CultureInfo.InvariantCulture);
            float dir1 = float.Parse(fields[6], CultureInfo.InvariantCulture);
            float tp1 = float.Parse(fields[7], CultureInfo.InvariantCulture);
            // The constructor takes the production date before the date, which is the reverse of
            // the order in the string. The fixed 1, 0 and 1 arguments fill constructor slots that
            // the string does not carry.
            SwellItem item = new SwellItem(hs, dir, tp, 1, 0, dir1, tp1, 1, prod, date, dataModelFID);
            swell.Add(item);
        }

        return swell;
    }
}

[PreserveAttribute(AllMembers = true)]
public class WeatherItemFlowJSon {

    /// <summary>
    /// Items is created here so that FromBO can add lines right away. Deserialization replaces it
    /// only when the payload contains Items.
    /// </summary>
    public WeatherItemFlowJSon(int dataModelFID) {
        DataModelFID = dataModelFID;
        Items = new List<string>();

    }
    public int DataModelFID { get; set; }
    public List<string> Items { get; set; }

    public WeatherItemFlow ToBO() {
        WeatherItemFlow flow = new WeatherItemFlow(DataModelFID);
        foreach (string line in Items) {
            string[] fields = line.Split(';');
            // Fields 0 to 9 are required. Fields 10 to 14 are optional, and any missing one
            // becomes DataMatrix.NoData, so a ten-field line still parses with all five of those
            // values set to NoData.
            var item = new WeatherItem() { Date = SuperDate.EpochToDateTime(long.Parse(fields[0], CultureInfo.InvariantCulture)), SpotFID = int.Parse(fields[1], CultureInfo.InvariantCulture), DataModelFID = int.Parse(fields[2], CultureInfo.InvariantCulture), Production = SuperDate.EpochToDateTime(long.Parse(fields[3], CultureInfo.InvariantCulture)), VentU = float.Parse(fields[4], CultureInfo.InvariantCulture), VentV = float.Parse(fields[5], CultureInfo.InvariantCulture), CloudCover = float.Parse(fields[6], CultureInfo.InvariantCulture), Precipitation = float.Parse(fields[7], CultureInfo.InvariantCulture), TemperatureMin = float.Parse(fields[8], CultureInfo.InvariantCulture), TemperatureMax = float.Parse(fields[9], CultureInfo.InvariantCulture), Temperature = fields.Length > 10 ? float.Parse(fields[10], CultureInfo.InvariantCulture) : DataMatrix.NoData, CloudLow = fields.Length > 11 ? float.Parse(fields[11], CultureInfo.InvariantCulture) : DataMatrix.NoData, CloudMiddle = fields.Length > 12 ? float.Parse(fields[12], CultureInfo.InvariantCulture) : DataMatrix.NoData, CloudHigh = fields.Length > 13 ? float.Parse(fields[13], CultureInfo.InvariantCulture) : DataMatrix.NoData, CloudConvective = fields.Length > 14 ? float.Parse(fields[14], CultureInfo.InvariantCulture) : DataMatrix.NoData };
            flow.Add(item);
        }
        return flow;
    }

    /// <summary>
    /// Writes fields in the order Date, SpotFID, DataModelFID, Production, wind U/V, cloud cover,
    /// precipitation, min/max temperature, temperature, then the four cloud layers. This matches
    /// the positions ToBO reads.
    /// </summary>
    public static WeatherItemFlowJSon FromBO(WeatherItemFlow bo) {
        var parsed = new WeatherItemFlowJSon(bo.DataModelFID);
        foreach (var item in bo.Items) {

            long prod = SuperDate.ToEpochFast(item.Production);
            long prodNorm = SuperDate.ToEpoch(item.Production);
            // Wind, cloud cover and temperatures are rounded to three decimals and the cloud
            // layers to one, while precipitation is written unrounded. For example, VentU 3.14159
            // becomes "3.142".
            string line = $"{SuperDate.ToEpochFast(item.Date)};{item.SpotFID};{item.DataModelFID};{SuperDate.ToEpochFast(item.Production)};{Math.Round(item.VentU, 3).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.VentV, 3).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.CloudCover, 3).ToString(CultureInfo.InvariantCulture)};{item.Precipitation.ToString(CultureInfo.InvariantCulture)};{Math.Round(item.TemperatureMin, 3).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.TemperatureMax, 3).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.Temperature, 3).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.CloudLow, 1).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.CloudMiddle, 1).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.CloudHigh, 1).ToString(CultureInfo.InvariantCulture)};{Math.Round(item.CloudConvective, 1).ToString(CultureInfo.InvariantCulture)}";
            parsed.Items.Add(line);
        }
        return parsed;
    }
}

/// <summary>
/// Copies the five spot properties one-to-one in both directions. Position and OffshoreWindHeading
/// are assigned directly, not rebuilt.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class MiniSurfSpotJSon {

    public int FID { get; set; }
    public string TimeZoneWindows { get; set; }
    public string TimeZoneIana { get; set; }
    public LatLon Position { get; set; }
    public Angle OffshoreWindHeading { get; set; }

    public MiniSurfSpot ToBO() {
        return new MiniSurfSpot() {FID=FID, OffshoreWindHeading=OffshoreWindHeading, Position=Position, TimeZoneIana= TimeZoneIana, TimeZoneWindows=TimeZoneWindows};
    }
    public static MiniSurfSpotJSon FromBO(MiniSurfSpot spot) {
        return new MiniSurfSpotJSon() { FID = spot.FID, OffshoreWindHeading = spot.OffshoreWindHeading, Position = spot.Position, TimeZoneIana = spot.TimeZoneIana, TimeZoneWindows = spot.TimeZoneWindows };
    }
}

/// <summary>
/// Root transfer object for one spot: the spot itself, every weather flow, the swell list and an
/// optional mixed swell.
/// </summary>
[PreserveAttribute(AllMembers = true)]
public class SurfSpotDataJson {

    /// <summary>
    /// The list exists from construction so that the GfsWeatherFlow getter and setter can query it
    /// before any data is assigned.
    /// </summary>
    public SurfSpotDataJson() {
        MultiWeatherFlow = new List< WeatherItemFlowJSon>();    
    }
    public MiniSurfSpotJSon SurfSpot { get; set; }

    /// <summary>
    /// The getter returns the first flow whose DataModelFID is 1, or null. The setter does not
    /// replace that flow: it appends the items of value, creating a flow with FID 1 if none exists.
    /// Setting it twice therefore accumulates items.
    /// </summary>
    public WeatherItemFlowJSon GfsWeatherFlow {
        get => MultiWeatherFlow.Where(item => item.DataModelFID == 1).FirstOrDefault();
        set {
            WeatherItemFlowJSon flow = MultiWeatherFlow.Where(item => item.DataModelFID == 1).FirstOrDefault();
            if (flow == null) {
                flow = new WeatherItemFlowJSon(1);
                MultiWeatherFlow.Add(flow);
            }
            flow.Items.AddRange(value.Items);
        }
    }
    List<WeatherItemFlowJSon> _MultiWeatherFlows;
    /// <summary>
    /// Replace makes Newtonsoft.Json assign a freshly deserialized list instead of adding entries
    /// to the empty list created by the constructor.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
    public List<WeatherItemFlowJSon> MultiWeatherFlow {
        get => _MultiWeatherFlows; set => _MultiWeatherFlows = value;
    }

    List<SwellJson> _Swells;
    public List<SwellJson> Swells { get => _Swells; set => _Swells = value; }
    SwellJson _MixedSwellCorrected;
    public SwellJson MixedSwellCorrected {
        get => _MixedSwellCorrected; set => _MixedSwellCorrected = value;
    }


    /// <summary>
    /// Converts every swell and weather flow in order. bo.MixedSwellFiltered becomes
    /// MixedSwellCorrected, and null stays null through SwellJson.FromBO.
    /// </summary>
    public static SurfSpotDataJson FromBO(SurfSpotData bo) {
        List <SwellJson> swellsParseds = new List<SwellJson>();
        foreach (Swell item in bo.Swells) {
            swellsParseds.Add(SwellJson.FromBO(item));
        }

        List<WeatherItemFlowJSon> weathersParsed = new List<WeatherItemFlowJSon>();
        foreach (WeatherItemFlow weatherItem in bo.MultiWeatherFlow.Items) {
            weathersParsed.Add(WeatherItemFlowJSon.FromBO(weatherItem));
        }

        return new SurfSpotDataJson() { MultiWeatherFlow = weathersParsed, Swells = swellsParseds, MixedSwellCorrected = SwellJson.FromBO(bo.MixedSwellFiltered), SurfSpot = MiniSurfSpotJSon.FromBO(bo.SurfSpot)};
    }

    /// <summary>
    /// Rebuilds the spot, the swell list and the multi-flow container from their transfer forms.
    /// SurfSpot, Swells and MultiWeatherFlow must all be non-null here.
    /// </summary>
    public SurfSpotData ToBO() {
        var spot = SurfSpot.ToBO();
        SwellList swells = new SwellList();
        foreach (var swellParsed in Swells)
            swells.Add(swellParsed.ToBO());
        var mixedSwellCorrected = MixedSwellCorrected?.ToBO();
        MultiWeatherItemFlow multiWeatherItemFlow = new MultiWeatherItemFlow();
        foreach (WeatherItemFlowJSon item in MultiWeatherFlow)
            multiWeatherItemFlow.Add(item.ToBO());

        return new SurfSpotData(spot, multiWeatherItemFlow, swells);
    }

}

/// <summary>
/// Reads and writes the bracketed text format. Every Read method parses exactly what the matching
/// Write method emits, and the field order matches by position.
/// </summary>
public static class SurfSpotDataSerializer2000 {

    /// <summary>
    /// Sentinel for a missing value: FormatField writes it as an empty field, and ReadFloat turns
    /// an empty field back into it.
    /// </summary>
    static readonly float NODATA = 9999f;

    /// <summary>
    /// The first line must be exactly a [Version] token whose value parses to 1. Each following
    /// non-empty line must start with a bracketed token, and lines with unknown tokens are skipped.
    /// </summary>
    public static SurfSpotData ReadSurfSpotData(StreamReader reader) {
        SwellList swells = null;
        MiniSurfSpot spot = null;
        MultiWeatherItemFlow weathers = null;
        string line = null;
        line = reader.ReadLine();
        string token = ExtractToken(ref line);
        if (token != "Version")
            throw new Exception("Format should start with [Version]");

        float version = SurfSpotDataSerializer2000.ReadFloat(line);
        if (version != 1f)
            throw new Exception("Reader cannot read versions >1");
        while (!reader.EndOfStream) {
            line = reader.ReadLine();
            // Blank lines between sections are skipped here, before ExtractToken, which would
            // throw on an empty string.
            if (string.IsNullOrEmpty(line))
                continue;
            token = ExtractToken(ref line);
            switch (token) {
                case "Swell":
                    if (swells == null)
                        swells = new SwellList();

                    // The header gives the reference date and the item count. The loop then reads
                    // that many raw lines without token parsing, so a count that disagrees with
                    // the file makes later parsing fail.
                    Swell swell = ReadSwellLine(line, out var prodDate, out var nItem);
                    for (int i = 0; i < nItem; i++) {
                        line = reader.ReadLine();
                        var sitem = ReadSwellItemLine(line, prodDate);
                        swell.Add(sitem);

                    }
                    swells.Add(swell);
                    break;
                case "Weather":
                    if (weathers == null)
                        weathers = new MultiWeatherItemFlow();

                    WeatherItemFlow flow = ReadWeatherLine(line, out var refDate, out var nItema);
                    for (int i = 0; i < nItema; i++) {
                        line = reader.ReadLine();
                        var sitem = ReadWeatherItemLine(line, refDate);
                        flow.Add(sitem);
                    }
                    weathers.Add(flow);
                    break;

                case "Spot":
                    spot = ReadSpotLine(line);
                    break;
            }
        }
        // A section that never appears leaves its value null, so a file without [Spot] or
        // [Weather] lines produces SurfSpotData with null members.
        return new SurfSpotData(spot, weathers, swells);
    }

    /// <summary>
    /// Writes the version, the spot, every swell block and then every weather block. Each block is
    /// a header followed by one line per item, the same order ReadSurfSpotData consumes.
    /// </summary>
    public static void WriteSurfSpotData(SurfSpotData data, StreamWriter writer) {
        string line;
        line = $"[Version]1";
        writer.WriteLine(line);
        line = WriteSpotLine(data.SurfSpot);
        writer.WriteLine(line);
        if (data.Swells != null) {
            foreach (var swell in data.Swells) {
                // The first item's date serves as the reference, so each swell needs at least one
                // item. Offsets for later items are positive whole hours from it.
                var rd = swell[0].Date;
                line = WriteSwellLine(swell, rd);
                writer.WriteLine(line);
                foreach (var item in swell) {
                    line = WriteSwellItemLine(item, rd);
                    writer.WriteLine(line);

                }
            }
        }
        if (data.MultiWeatherFlow != null) {
            foreach (var weather in data.MultiWeatherFlow.Items) {
                // As for swells, the first weather item's date is the reference date that the
                // header records and each item line offsets from.
                var rd = weather.Items[0].Date;
                line = WriteWeatherLine(weather, rd);
                writer.WriteLine(line);
                foreach (var item in weather.Items) {
                    line = WriteWeatherItemLine(item, rd);
                    writer.WriteLine(line);
                }
            }
        }
    }

    //Low level 

    public static string ExtractToken(ref string line) {
        // Requires the line to start with '['. For "[Swell]3;1;2;…" it returns "Swell" and leaves
        // line as "3;1;2;…".
        if (line[0] != '[')
            throw new Exception("Unexpected format while reading token");
        string[] tk = line.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
        // A single entry means nothing follows the token, so a bare "[Spot]" is rejected.
        if (tk.Length == 1) {
            throw new Exception("Unexpected format while reading token");
        }
        int indexOf = line.IndexOf(']');
        // The remainder is cut after the first ']' rather than taken from the split result, so
        // later bracket characters in the value survive unchanged.
        string value = line.Substring(indexOf + 1, line.Length - (indexOf + 1));
        line = value;
        return tk[0];
    }
    public static MiniSurfSpot ReadSpotLine(string line) {
        // Expects six fields in order: FID, IANA zone, Windows zone, latitude, longitude and
        // heading in degrees. An empty numeric field becomes NODATA.
        string[] strs = line.Split(';');
        if (strs.Length != 6)
            throw new Exception();
        MiniSurfSpot spot = new MiniSurfSpot() { FID = int.Parse(strs[0], CultureInfo.InvariantCulture), TimeZoneIana = strs[1], TimeZoneWindows = strs[2], Position = LatLon.FromLatLonDegree(ReadFloat(strs[3]), ReadFloat(strs[4])), OffshoreWindHeading = Angle.FromDeg(ReadFloat(strs[5])) };
        return spot;
    }

    public static string WriteSpotLine(MiniSurfSpot spot) {

        // The custom format "0.000000" rounds to six decimals; for example, 43.4832117 is written
        // as 43.483212. The heading is written with two decimals in the 0 to 360 range.
        string value = FormattableString.Invariant($"[Spot]{spot.FID};{spot.TimeZoneIana};{spot.TimeZoneWindows};{spot.Position.Latitude:0.000000};{spot.Position.Longitude:0.000000};{spot.OffshoreWindHeading.Degree360:0.00}");
        return value;
    }
    /// <summary>
    /// Expects 15 fields. The first two are whole-hour offsets from the header's reference date R,
    /// so "6;-3;…" gives a Date of R+6h and a Production of R-3h. Model FID comes before spot FID,
    /// which is the opposite order from the JSON line.
    /// </summary>
    public static WeatherItem ReadWeatherItemLine(string line, DateTime referenceDate) {
        string[] strs = line.Split(';');
        if (strs.Length != 15)
            throw new Exception();
        int diffBetwenDateProd_hours = int.Parse(strs[0], CultureInfo.InvariantCulture);
        DateTime date = referenceDate.AddHours(diffBetwenDateProd_hours);
        int diffWithDateProd = int.Parse(strs[1], CultureInfo.InvariantCulture);
        DateTime prodDate = referenceDate.AddHours(diffWithDateProd);
        int dataModelFID = int.Parse(strs[2], CultureInfo.InvariantCulture);
        int spotFID = int.Parse(strs[3], CultureInfo.InvariantCulture);
        // Every numeric field goes through ReadFloat, so any field that FormatField left empty
        // reads back as NODATA.
        var item = new WeatherItem() { Date = date, Production = prodDate, SpotFID = spotFID, DataModelFID = dataModelFID, CloudCover = ReadFloat(strs[4]), CloudLow = ReadFloat(strs[5]), CloudMiddle = ReadFloat(strs[6]), CloudHigh = ReadFloat(strs[7]), CloudConvective = ReadFloat(strs[8]), Precipitation = ReadFloat(strs[9]), TemperatureMax = ReadFloat(strs[10]), TemperatureMin = ReadFloat(strs[11]), Temperature = ReadFloat(strs[12]), VentU = ReadFloat(strs[13]), VentV = ReadFloat(strs[14]) };
        return item;
    }

    public static string WriteWeatherItemLine(WeatherItem item, DateTime referenceDate) {
        // The int cast truncates toward zero, so an item 90 minutes after the reference is written
        // as 1 hour and reads back at R+1h. Sub-hour precision is lost.
        int diffBetwenDateProd = (int)(item.Date - referenceDate).TotalHours;
        int DiffReferencePup = (int)(item.Production - referenceDate).TotalHours;
        // Cloud fields use zero decimals, so they are truncated by the int cast in FormatField (for
        // example, 37.8 becomes 37). Precipitation keeps five decimals.
        string value = $"{diffBetwenDateProd};{DiffReferencePup};{item.DataModelFID};{item.SpotFID};{FormatField(item.CloudCover, 0)};{FormatField(item.CloudLow, 0)};{FormatField(item.CloudMiddle, 0)};{FormatField(item.CloudHigh, 0)};{FormatField(item.CloudConvective, 0)};{ FormatField(item.Precipitation, 5)};{ FormatField(item.TemperatureMax, 2)};{ FormatField(item.TemperatureMin, 2)};{ FormatField(item.Temperature, 2)};{ FormatField(item.VentU, 3)};{ FormatField(item.VentV, 3)}";
        return value;
    }

    /// <summary>
    /// Expects three fields: model FID, a ten-digit reference date and the item count. The flow is
    /// returned empty for the caller to fill with exactly that many items.
    /// </summary>
    public static WeatherItemFlow ReadWeatherLine(string line, out DateTime referenceDate, out int numberOfItems) {
        string[] strs = line.Split(';');
        if (strs.Length != 3)
            throw new Exception("Unexpected format while reading Swell line");
        int dataModelFID = int.Parse(strs[0], CultureInfo.InvariantCulture);
        referenceDate = DateTimeFormatter.DateTimeFromDigits(strs[1]);
        numberOfItems = int.Parse(strs[2], CultureInfo.InvariantCulture);
        WeatherItemFlow flow = new WeatherItemFlow(dataModelFID);
        return flow;
    }

    public static string WriteWeatherLine(WeatherItemFlow item, DateTime referenceDate) {
        // The count comes from Items.Count, the same number of item lines that WriteSurfSpotData
        // emits and ReadSurfSpotData consumes.
        string value = $"[Weather]{item.DataModelFID};{DateTimeFormatter.Formatte10Digits(referenceDate)};{item.Items.Count}";
        return value;
    }

    /// <summary>
    /// The field count is not checked here. Fewer than 15 fields throws IndexOutOfRangeException
    /// when a missing position is read.
    /// </summary>
    public static SwellItem ReadSwellItemLine(string line, DateTime referenceDate) {
        string[] strs = line.Split(';');
        int diffBetwenDateProd_hours = int.Parse(strs[0], CultureInfo.InvariantCulture);
        DateTime date = referenceDate.AddHours(diffBetwenDateProd_hours);
        int diffWithDateProd = int.Parse(strs[1], CultureInfo.InvariantCulture);
        DateTime prodDate = referenceDate.AddHours(diffWithDateProd);
        int dataModelFID = int.Parse(strs[2], CultureInfo.InvariantCulture);
        // After the two offsets and the model FID come four Hs/Dir/Tp triplets, in the same order
        // WriteSwellItemLine writes them.
        SwellItem item = new SwellItem(prodDate, date, dataModelFID) {
            Hs = ReadFloat(strs[3]), Dir = ReadFloat(strs[4]), Tp = ReadFloat(strs[5]),
            Hs1 = ReadFloat(strs[6]), Dir1 = ReadFloat(strs[7]), Tp1 = ReadFloat(strs[8]),
            Hs2 = ReadFloat(strs[9]), Dir2 = ReadFloat(strs[10]), Tp2 = ReadFloat(strs[11]),
            HsW = ReadFloat(strs[12]), DirW = ReadFloat(strs[13]), TpW = ReadFloat(strs[14])};

        return item;
    }
    public static string WriteSwellItemLine(SwellItem item, DateTime referenceDate) {
        int diffBetwenDateProd = (int)(item.Date - referenceDate).TotalHours;
        int DiffReferencePup = (int)(item.ProductionDate - referenceDate).TotalHours;
        // Every wave value uses the two-decimal pattern, which drops trailing zeros: 1.50 becomes
        // "1.5" and 270.00 becomes "270".
        string value = $"{diffBetwenDateProd};{DiffReferencePup};{item.DataModelFID};{FormatField(item.Hs, 2)};{FormatField(item.Dir, 2)};{ FormatField(item.Tp, 2)};{FormatField(item.Hs1, 2)};{FormatField(item.Dir1, 2)};{ FormatField(item.Tp1, 2)};{ FormatField(item.Hs2, 2)};{ FormatField(item.Dir2, 2)};{ FormatField(item.Tp2, 2)};{ FormatField(item.HsW, 2)};{ FormatField(item.DirW, 2)};{ FormatField(item.TpW, 2)}";
        return value;
    }

    static string FormatField(double value, int decimals = 2) {
        // The float sentinel converts exactly to double, so a value of 9999 matches and is written
        // as an empty field.
        if (value == NODATA) return "";
        // Zero decimals uses an int cast, which truncates toward zero: -2.7 becomes "-2".
        if (decimals == 0) return $"{(int)value}";
        // Each "#" pattern rounds to at most that many decimals and omits trailing zeros. With
        // three decimals, 0.123456 becomes "0.123" and 2.5 stays "2.5". Any decimals value other
        // than 0 to 6 throws.
        if (decimals == 1) return value.ToString("0.#", CultureInfo.InvariantCulture);
        if (decimals == 2) return value.ToString("0.##", CultureInfo.InvariantCulture);
        if (decimals == 3) return value.ToString("0.###", CultureInfo.InvariantCulture);
        if (decimals == 4) return value.ToString("0.####", CultureInfo.InvariantCulture);
        if (decimals == 5) return value.ToString("0.#####", CultureInfo.InvariantCulture);
        if (decimals == 6) return value.ToString("0.######", CultureInfo.InvariantCulture);
        throw new Exception("Not supported le truc");
    }

    public static Swell ReadSwellLine(string line, out DateTime referenceDate, out int numberOfSwellItems) {

        // Expects five fields: model FID, numeric swell type, smooth order, ten-digit reference
        // date and item count.
        string[] strs = line.Split(';');
        if (strs.Length != 5)
            throw new Exception("Unexpected format while reading Swell line");
        int dataModelFID = int.Parse(strs[0], CultureInfo.InvariantCulture);
        int type = int.Parse(strs[1], CultureInfo.InvariantCulture);
        int smoothOrder = int.Parse(strs[2], CultureInfo.InvariantCulture);
        referenceDate = DateTimeFormatter.DateTimeFromDigits(strs[3]);
        numberOfSwellItems = int.Parse(strs[4], CultureInfo.InvariantCulture);
        // The integer is cast straight to SwellType, so an unknown number is kept as an undefined
        // enum value without complaint.
        Swell swell = new Swell(dataModelFID, (Swell.SwellType)type, smoothOrder);
        return swell;
    }

    public static string WriteSwellLine(Swell swell, DateTime referenceDate) {
        // The type is written as its integer value, matching the int.Parse and cast in
        // ReadSwellLine.
        string value = $"[Swell]{swell.DataModelFID};{(int)swell.Type};{swell.SmoothOrder};{DateTimeFormatter.Formatte10Digits(referenceDate)};{swell.Count}";
        return value;
    }

    /// <summary>
    /// An empty or null field returns NODATA. Other text is parsed with the invariant culture, so
    /// '.' is the only accepted decimal separator.
    /// </summary>
    static float ReadFloat(string str) {
        if (string.IsNullOrEmpty(str)) return NODATA;
        return float.Parse(str, CultureInfo.InvariantCulture);
    }
}
