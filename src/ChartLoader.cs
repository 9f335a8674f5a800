/*
 * Turns a flat set of text key/value parameters into a configured Chart. Parameters come from a
 * properties-style file or stream read by readFile, or from setParameter. They sit in two parallel
 * arrays that getParameter scans. buildChart then reads them in a fixed order: global options,
 * title and labels, scales and axes, legend, numbered series SERIE_1, SERIE_2 and so on, and
 * finally plotter-wide options. It wires everything into one Chart and keeps that chart in gChart,
 * which getHTMLImageMap later walks to emit an HTML image map. Values beginning with "ODBC:" are
 * fetched through a database connection that buildChart opens only for the duration of a build.
 * Before that, any [%name%] placeholders set with setSQLParameter are filled in.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Net;

namespace SELTANIA.RChart
{
	/// <summary>
	/// This class generates a chart from a parameter file,
	/// and includes parameter load and a chart builder.
	/// </summary>
	public class ChartLoader
	{
		/// <summary>
		/// Scratch copies of single parameter values. buildChart writes them while reading the
		/// title, label and axis settings, and reads them only within the same build.
		/// </summary>
		private string titleText;
		private string titleFont;
		private string titleColor;
		private bool y2Axis;
		private bool gridY2;
		private double tIy2;
		private double y2Max;
		private double y2Min;
		private int tbIy2;
		private int[] tbILY2;
		private string vY2;
		private string y2Label;
		private string yl2Font;
		private string yl2Color;
		private double yMin;
		private double xMin;
		private double xMax;
		private double yMax;
		private bool xAxis;
		private bool yAxis;
		private bool gridX;
		private bool gridY;
		private double tIx;
		private double tIy;
		private int tbIx;
		private int tbIy;
		private int[] tbILX;
		private int[] tbILY;
		private string vX;
		private string vY;
		private string xLabel;
		private string yLabel;
		private string xlFont;
		private string ylFont;
		private string xlColor;
		private string ylColor;
		private string serieName;

		/// <summary>
		/// Created and opened by buildChart only when ODBC_DATABASE is set, then closed and set
		/// back to null at the end of that build. "ODBC:" values are therefore resolved only while
		/// buildChart runs; at any other time getParameter returns them as literal text.
		/// </summary>
		private ODBCSource odbc = null;
		/// <summary>
		/// The chart from the latest buildChart call. getHTMLImageMap reads its plotters and their
		/// series, so it must be set before an image map is requested.
		/// </summary>
		public Chart gChart = null;
		public bool paintDirect = true;	// this parameter means that we will paint the whole chart
										// everytime is needed and not save it in an image.
		public bool interactive = false; // This variable indicates if the user has interacted with a web-generated chart...
		public string fileEncoding = ""; // File Encoding definition

		// Show tips:
		public Color tipColor = Color.Yellow;
		/// <summary>
		/// These defaults are replaced on every build from CHART_TIPS_COLOR, CHART_TIPS_FONT_COLOR
		/// and CHART_TIPS_FONT. An unparseable tip font string leaves tipFont null.
		/// </summary>
		public Color tipFontColor = Color.Black;
		public Font  tipFont = new Font (new FontFamily("Arial"), 10.0f);
		/// <summary>
		/// buildChart sets showTips, showPosition and triggerEvents from parameters and sets
		/// activateHtmlLinks when any series has links. If any of the four is true,
		/// chart.activateSelection is turned on. activateHtmlLinks is only ever set to true, never
		/// reset, so on a reused loader it carries over from an earlier build.
		/// </summary>
		public bool showTips = false;
		public bool showPosition = false;
		public bool activateHtmlLinks = false;
		public bool triggerEvents = false;

		/// <summary>
		/// Per-series tip texts and link URLs, indexed by the series number j used in SERIE_j keys,
		/// so slot 0 is never filled. getHTMLImageMap pairs the k-th entry of a list with the k-th
		/// hot area of the series that has the same name.
		/// </summary>
		public Vector[] tips = new Vector[maxSeriesPerPlotter];
		public Vector[] htmlLinks = new Vector[maxSeriesPerPlotter];
		public string htmlLinkTarget = "_new";

		/// <summary>
		/// A static field is assigned before any instance field initializer runs, so the arrays
		/// declared above and below it are all sized 50 even though some appear earlier in the
		/// text. Series numbers therefore run from 1 to 49.
		/// </summary>
		static int maxSeriesPerPlotter = 50;
		/// <summary>
		/// Series names by series number, used both for legend entries and for matching series back
		/// to their tips and links in getHTMLImageMap.
		/// </summary>
		public string[] pSeriesNames = new string[maxSeriesPerPlotter];
		/// <summary>
		/// Raw per-series strings for data, maxima, minima and closes, indexed by series number and
		/// overwritten on each build.
		/// </summary>
		private string[] tempData   = new string[maxSeriesPerPlotter];
		private string[] tempLimits = new string[maxSeriesPerPlotter];
		private string[] tempMins   = new string[maxSeriesPerPlotter];
		private string[] tempCloses = new string[maxSeriesPerPlotter];

		/// <summary>
		/// Built series objects by series number. An entry stays null when the series type is not
		/// recognised.
		/// </summary>
		public  DataSerie[]  pSeries = new DataSerie[maxSeriesPerPlotter];
		public  int pnumSeries = 0;
		/// <summary>
		/// Parameter store: names and values in parallel arrays, with plcount live entries. Lookups
		/// scan from index 0 with an exact, case-sensitive comparison. A 1001st distinct name makes
		/// the insert throw IndexOutOfRangeException. Clearing only resets plcount, so old strings
		/// stay in the arrays but can no longer be reached.
		/// </summary>
		private string[]	plParams = new string[1000];
		private string[]	plValues = new string[1000];
		private int 		plcount = 0;

		/// <summary>
		/// If this variable is true and the chart is being build
		/// from a server, the parameters are parsed (for using [%VAR%] constructions).
		/// </summary>
		public bool promptForParameters = false;

		/// <summary>
		/// Placeholder names and values for SQL text, up to 10 distinct names. Adding an 11th
		/// throws IndexOutOfRangeException.
		/// </summary>
		private string[] sqlDbParams = new string[10];
		private string[] sqlDbValues = new string[10];
		private int sqlDbCount = 0;

		/// <summary>
		/// Constructs a new Chart Loader for building RCharts from parameter (.properties) strings or files.
		/// </summary>
		public ChartLoader()
		{
		}

		/// <summary>
		/// Exact, case-sensitive linear lookup. A null result means the name was never set, and
		/// parseSQLString then leaves that placeholder untouched.
		/// </summary>
		private string getSQLDBParam(string param)
		{
			for (int i=0;i<sqlDbCount;i++)
				if (sqlDbParams[i].CompareTo(param) == 0) return sqlDbValues[i];
			return null;
		}

		/// <summary>
		/// Replaces each [%name%] in s with the value set through setSQLParameter, scanning left to
		/// right. For example, with ID set to 7, "SELECT v FROM t WHERE id=[%ID%]" becomes "SELECT
		/// v FROM t WHERE id=7".
		/// </summary>
		private string parseSQLString (string s)
		{
			int i,j;
			i = s.IndexOf("[%");
			j = s.IndexOf("]");
			while (i >= 0 && j >= 0 && j > i )
			{
				string param, val;
				// The name runs from just after "[%" to the character before "]", which drops the
				// closing '%'. For "[%ID%]" at i=0 and j=5, the length is 5-3=2, giving "ID".
				param = s.Substring(i+2, j-(i+3));
				val = getSQLDBParam(param);
				if (val != null)
				{
					s = s.Substring(0,i) + val + s.Substring(j+1);
					// j is moved to the last character of the inserted value, so the next search
					// starts after it. Text inside a substituted value is never expanded again.
					j = i + val.Length - 1;
				}
				// An unknown name is left as written, and the scan resumes after its "]". If the
				// next "]" lies before the next "[%", then j is less than i and the loop ends with
				// the rest of the string unchanged.
				i = s.IndexOf("[%", j+1);
				j = s.IndexOf("]", j+1);
			}
			return s;
		}

		/// <summary>
		/// Set the value of parameter that should be replaced in all SQL Strings.
		/// It is replaced by value when a [%param%] is found in the SQL.
		/// </summary>
		/// <param name="param">Parameter name</param>
		/// <param name="value">Parameter value</param>
		public void setSQLParameter (string param, string value)
		{
			// Replaces the value when the name already exists, otherwise appends it. Names are
			// matched case-sensitively, so "id" and "ID" are two separate placeholders.
			for (int i=0;i<sqlDbCount;i++)
				if (sqlDbParams[i].CompareTo(param) == 0) { sqlDbValues[i]=value; return;}
			sqlDbParams[sqlDbCount] = param;
			sqlDbValues[sqlDbCount] = value;
			sqlDbCount++;
		}
		
		/// <summary>
		/// <para>Gets the value of a boolean type parameter given its key.</para>
		/// <para>Valid values for YES:	"Y","TRUE", "T"</para>
		/// <para>Valid values for NO:	"N","FALSE", "F"</para>
		/// <para>Any other value returns the default one (def).</para>
		/// </summary>
		/// <param name="Param">Parameter key</param>
		/// <param name="def">Default value</param>
		/// <returns>True or false.</returns>
		public bool getboolParam(string Param, bool def)
		{
			// A missing or empty parameter yields def. Recognised words are compared after
			// ToUpper, so "true", "True" and "t" all give true.
			string s = this.getParameter(Param, "");
			if (s.CompareTo("") == 0)			return def;
			if (s.ToUpper().CompareTo("N") == 0)	return false;
			if (s.ToUpper().CompareTo("F") == 0)	return false;
			if (s.ToUpper().CompareTo("FALSE") == 0)return false;
			if (s.ToUpper().CompareTo("Y") == 0) 	return true;
			if (s.ToUpper().CompareTo("T") == 0)	return true;
			if (s.ToUpper().CompareTo("TRUE") == 0)	return true;
			// Any other text, such as "YES", "1" or "0", falls back to def rather than being
			// treated as true or false.
			return def;
		}

		/// <summary>
		/// Gets the value of a Date parameter given its key.
		/// The format of the date should be DD-MM-YYYY;
		/// If the parameter is not found or not valid, actual date time value is returned.
		/// </summary>
		/// <param name="Param">Parameter key</param>
		/// <param name="def">Default value</param>
		/// <returns>Date</returns>
		public DateTime getDateParam (string Param, string def)
		{
			try
			{
				// The parameter is used first, then def. When both are empty, the current time is
				// returned without any parsing.
				string s = this.getParameter(Param,"");
				if (s.CompareTo("") == 0) s = def;
				if (s.CompareTo("") == 0) return DateTime.Now;
				string pattern = "dd-MM-yyyy";
				// A value longer than 10 characters must also carry a time as HH:mm:ss after a
				// space. A date-only value of exactly 10 characters uses the plain day-month-year
				// pattern.
				if (s.Length > 10) pattern = "dd-MM-yyyy HH:mm:ss";
				return DateTime.ParseExact (s, pattern, new CultureInfo("en-us",true));
			}
			catch(Exception ex) 
			{
				Console.WriteLine (ex.Message);
				// Any parse failure is written to the console and replaced by the current time. A
				// malformed date therefore never stops a build.
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Gets the value of an int parameter given its key.
		/// If the parameter is null or not valid def is returned; if it is null, isNULL parameter is set to true.
		/// </summary>
		/// <param name="Param">Parameter key</param>
		/// <param name="def">Default value</param>
		/// <param name="isNULL">Variable to set if params value was null</param>
		/// <returns>Int value</returns>
		public int getIntParam (string Param, int def, ref bool isNULL)
		{
			// isNULL becomes true only when the parameter is missing or empty. A non-numeric value
			// returns def with isNULL false, so callers that test isNULL still apply def. For
			// example, BARCHART_BARWIDTH=abc sets the bar width to 0.
			isNULL = false;
			try
			{
				string s = this.getParameter(Param,"");
				if (s.CompareTo("") == 0) { isNULL = true; return def;}
				return Convert.ToInt32(s);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return def;
			}
		}

		/// <summary>
		/// Gets the value of a double parameter given its key.
		/// If the param is null or not valid def is returned; if it is null, isNULL is set to true.
		/// </summary>
		/// <param name="Param">Parameter key</param>
		/// <param name="def">Default value</param>
		/// <param name="isNULL">Variable to set if params value was null</param>
		/// <returns>Double</returns>
		public double getDoubleParam (string Param, double def, ref bool isNULL)
		{
			// Same contract as getIntParam. An invalid value returns def and leaves isNULL false.
			isNULL = false;
			try
			{
				string s = this.getParameter(Param,"");
				if (s.CompareTo("") == 0) { isNULL = true; return def;}
				// Parsing uses the invariant culture, so '.' is the decimal mark whatever the
				// machine's locale. A comma is read as a group separator, which turns "1,5" into
				// 15.
				return Convert.ToDouble(s, System.Globalization.NumberFormatInfo.InvariantInfo);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return def;
			}
		}

		/// <summary>
		/// Gets the value of a String parameter given its key.
		/// If the param is null, def is returned.
		/// </summary>
		/// <param name="Param">Parameter key</param>
		/// <param name="def">Default value</param>
		/// <returns>String</returns>
		private string getSParam (string Param, string def)
		{
			return this.getParameter(Param,def);
		}

		/// <summary>
		/// Returns s unchanged unless a database is open and s starts with "ODBC:". In that case
		/// the rest of s is run as a query and the query's result replaces the parameter value.
		/// </summary>
		private string TryODBC (string s)
		{
			if (odbc == null) return s;
			if (s.IndexOf("ODBC:") == 0)
			{
				s = parseSQLString(s);
				// Placeholders are expanded before the five-character "ODBC:" prefix is dropped.
				// The prefix itself contains no "[%", so it passes through the expansion
				// unchanged.
				s = odbc.executeQuery (s.Substring( 5 ));
			}
			return s;
		}

		/// <summary>
		/// Get the String Parameter value for a given key.
		/// If the value of a param starts with "ODBC:" the value is fetched from a ODBC source
		/// defined using ODBC_DATABASE.
		/// If [%XX%] constructions are found they are replaced by their values.
		/// </summary>
		/// <param name="key">The parameter key</param>
		/// <param name="def">Default value returned in case the field doesn't exist</param>
		/// <returns></returns>
		public string getParameter(string key, string def)
		{
			// Returns the first entry whose name matches exactly. The store keeps names unique, so
			// that entry is the only one. An entry with an empty value yields def, just as a
			// missing entry does.
			string val = "";
			for (int i=0;i<plcount;i++)
				if (plParams[i].CompareTo(key) == 0)
				{
					val = plValues[i];
					if (val.Length == 0) return def;
					return TryODBC(val);
				}
			// Reached only when no name matched. val is still "" at that point, so def is
			// returned.
			if (val == null) return def;
			if (val.Length == 0) return def;
			return val;
		}

		/// <summary>
		/// Convert a string of[item1 | item2 | ...]
		/// to a string array.
		/// </summary>
		/// <param name="items">String with a list of items separted by "|"</param>
		/// <returns>String array with items.</returns>
		public static string[] convertList (string items)
		{
			return convertList(items, "|");
		}
		
		/// <summary>
		/// Convert a string of [item1 | item2 | ...]
		/// to a string vector.
		/// </summary>
		/// <param name="items">String with a list of items separted by "|"</param>
		/// <returns>Vector with items.</returns>
		public static Vector convertVector (string items)
		{
			// Returns an empty Vector, never null, when the text holds no items. Callers can
			// therefore call size() on the result directly.
			string[] a = convertList(items, "|");
			Vector v = new Vector();
			if (a == null) return v;
			for (int i=0;i<a.GetLength(0);i++)
				v.addElement (a[i]);
			return v;
		}

		/// <summary>
		/// Convert a string of [item1 | item2 | ...]
		/// to a string array.
		/// </summary>
		/// <param name="items">String with a list of items</param>
		/// <param name="separator">String separator</param>
		/// <returns>String[] array.</returns>
		public static string[] convertList (string items, string separator)
		{
			// First pass: counts separators to size a buffer that can hold every item, one more
			// than the number of separators.
			int i=1;
			int j = items.IndexOf(separator);
			while(j >= 0)
			{
				i++;
				j = items.IndexOf(separator, j+1);
			}
			string[]vs = new string[i];
			
			int c = 0;
			j = items.IndexOf(separator);
			while(j >= 0)
			{
				// Second pass: cuts off one item per separator. Empty items between two separators
				// are kept as "", so "a||b" yields "a", "", "b".
				vs[c++] = items.Substring (0, j);
				items = items.Substring(j+separator.Length);
				j = items.IndexOf(separator);
			}
			// A trailing empty item is dropped. "a|b|" counts 2 separators, sizes the buffer to 3,
			// and returns only "a" and "b".
			if (items.CompareTo("") != 0)
				vs[c++] = items;
			
			// Returns null when no item was found, which is the case for "" and nothing else,
			// since "|" alone still yields one empty item. A null items argument throws on the
			// first IndexOf.
			if (c == 0) return null;
			// The result is copied into an array of the exact item count, so callers can use its
			// length directly.
			string[]vr = new string[c];
			
			for (i=0;i<c;i++)
				vr[i] = vs[i];
			return vr;
		}

		/// <summary>
		/// Returns null when the parameter is absent or empty, because convertList("") returns
		/// null.
		/// </summary>
		private string[] getSParamVector (string key)
		{
			string s = this.getSParam(key, "");
			return convertList (s);
		}

		/// <summary>
		/// <para>Convert a string into a System.Drawing.Color. The available strings are only for selected colors,
		/// for others use hexadecimal values. For example: FF0000 is Red.
		/// Known colors are:
		/// </para>
		/// <list>
		/// <item>BLACK, BLUE, CYAN, DARKGRAY, GRAY, GREEN, LIGHTGRAY, MAGENTA,</item>
		/// <item>ORANGE, PINK, RED, WHITE, YELLOW.</item>
		/// </list>
		/// <para>Examples of hexadecimal values: FF0000 is red; 000000 is black; FFFFFF is white.</para>
		/// </summary>
		/// <param name="c">String that defines the color.</param>
		/// <returns>Color</returns>
		public static Color convertColor (string c)
		{
			// The named-colour and hex forms are described above. This overload always makes the
			// colour fully opaque.
			return convertColor(c,255);
		}
		
		private static Color convertColor (string c, int a)
		{
			// Name matching is case-insensitive. A known name overrides the hex path, and an empty
			// string counts as known and means black.
			bool known=false;
			Color def = Color.Black;
			if (c.ToUpper().CompareTo("RED")==0)		{def = Color.Red; known=true;}
			if (c.ToUpper().CompareTo("BLACK")==0)		{def = Color.Black; known=true;}
			if (c.ToUpper().CompareTo("BLUE")==0)		{def = Color.Blue; known=true;}
			if (c.ToUpper().CompareTo("CYAN")==0)		{def = Color.Cyan; known=true;}
			if (c.ToUpper().CompareTo("DARKGRAY")==0)	{def = Color.DarkGray; known=true;}
			if (c.ToUpper().CompareTo("GRAY")==0)		{def = Color.Gray; known=true;}
			if (c.ToUpper().CompareTo("GREEN")==0)		{def = Color.Green; known=true;}
			if (c.ToUpper().CompareTo("LIGHTGRAY")==0)	{def = Color.LightGray; known=true;}
			if (c.ToUpper().CompareTo("MAGENTA")==0)	{def = Color.Magenta; known=true;}
			if (c.ToUpper().CompareTo("ORANGE")==0)		{def = Color.Orange; known=true;}
			if (c.ToUpper().CompareTo("PINK")==0)		{def = Color.Pink; known=true;}
			if (c.ToUpper().CompareTo("WHITE")==0)		{def = Color.White; known=true;}
			if (c.ToUpper().CompareTo("YELLOW")==0)		{def = Color.Yellow; known=true;}
			if (c.ToUpper().CompareTo("")==0)			{def = Color.Black; known=true;}
			try
			{
				int v = 0;
				if (known)
					v = def.ToArgb() & 0xFFFFFF;
				else
					v = Convert.ToInt32(c,16);
				// Splits v into red, green and blue bytes. "FF8000" gives v=0xFF8000, so red 255,
				// green 128 and blue 0. An alpha outside 0–255 makes FromArgb throw, and the
				// method then returns black.
				return Color.FromArgb(a, (v & 0xFF0000)>>16 , (v & 0x00FF00)>>8 , v & 0x0000FF);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Error converting color " + c + " " + ex.Message);
				// Every failure, including non-hex text such as "PURPLE", returns opaque black,
				// whatever alpha was requested.
				return Color.Black;
			}
		}

		/// <summary>
		/// Convert a string into a System.Drawing.Font. The string should be formatted using:
		/// [Font Family name]|[Font Style]|[Size]
		/// </summary>
		/// <param name="f">String with font values.</param>
		/// <returns>Font</returns>
		public static Font convertFont (string f)
		{
			// Expects "family|style|size" with at least three items. Fewer items return null, so
			// callers keep their own default font.
			string[] s = convertList(f);
			
			if (s == null) return null;
			if (s.GetLength(0) < 3) return null;
			try
			{
				// Only the family and the size are used; the style item is ignored. The size is
				// parsed as a 16-bit integer, so "10.5" or an unknown family name makes this
				// return null.
				return new Font (new FontFamily(s[0]),Convert.ToInt16(s[2]));
			}
			catch(Exception ex)
			{
				Console.WriteLine("Error converting font " + f + " " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Convert a string into a Color Fill Style. The string name should be
		/// defined using [Color name]|[Alfa number]
		/// </summary>
		/// <param name="f">String with fill values.</param>
		/// <returns>Fill Style</returns>
		public static FillStyle convertFillStyle(string f)
		{
			// Expects "colour|alpha". The colour goes through convertColor, so "FF0000|128" is a
			// half-transparent red. An empty string returns null, and callers then keep their
			// default fill.
			if (f.CompareTo("") == 0) return null;
			string[] s = convertList(f);
			if (s == null) return null;
			if (s.GetLength(0) < 1) return null;
			Color c = convertColor(s[0]);
			if (s.GetLength(0) > 1)	c = convertColor(s[0], Convert.ToInt32(s[1]));
			try
			{
				return new FillStyle(c);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Splits on "|" and parses each item with the invariant culture. An item that cannot be
		/// parsed becomes 0.0 while the others are kept. Returns null when the text is empty.
		/// </summary>
		private double[] convertDoubleList (string s)
		{
			string[] st = convertList (s);
			if (st == null) return null;
			double[]sd = new double[st.GetLength(0)];
			for (int i=0;i<st.GetLength(0);i++)
			{
				try
				{
					sd[i] = Convert.ToDouble(st[i], System.Globalization.NumberFormatInfo.InvariantInfo);
				}
				catch(Exception ex)
				{
                    Console.WriteLine(ex.Message);
					sd[i] = 0.0;
				}
			}
			return sd;
		}

		/// <summary>
		/// Requires at least one item: an empty string makes convertList return null. Each caller
		/// in buildChart checks the parameter's length first. Items are parsed as 16-bit integers,
		/// and a bad item becomes 0.
		/// </summary>
		private int[] convertIntList (string s)
		{
			string[] st = convertList(s);
			int[] i = new int[st.GetLength(0)];
			for (int j=0; j < st.GetLength(0); j++)
			{
				try
				{
					i[j] = Convert.ToInt16 (st[j]);
				}
				catch(Exception ex)
				{
					Console.WriteLine("Error converting int list " + ex.Message);
					i[j] = 0;
				}
			}
			return i;
		}

		/// <summary>
		/// Like convertRValueList, except that the word "NULL", in any case, leaves a null entry.
		/// This lets line series carry gaps. "1|NULL|3" gives a value, a null and a value.
		/// </summary>
		private RValue[] convertNRValueList (string s)
		{
			string[] st = convertList(s);
			if (st == null) return null;
			RValue[]r = new RValue[st.GetLength(0)];
			for (int i=0;i<st.GetLength(0);i++)
			{
				try
				{
					if (st[i].ToUpper().CompareTo("NULL")==0)
						r[i] = null;
					else
						r[i] = new RValue(Convert.ToDouble(st[i], System.Globalization.NumberFormatInfo.InvariantInfo));
				}
				catch(Exception e)
				{
					Console.WriteLine(e.Message);
					r[i] = new RValue(0.0);
				}
			}
			return r;
		}

		/// <summary>
		/// Here "NULL" has no special meaning. It fails to parse and becomes 0.0, like any other
		/// unparseable item.
		/// </summary>
		private RValue[] convertRValueList (string s)
		{
			string[] st = convertList(s);
			if (st == null) return null;
			RValue[]r = new RValue[st.GetLength(0)];
			for (int i=0;i<st.GetLength(0);i++)
			{
				try
				{
					r[i] = new RValue(Convert.ToDouble(st[i], System.Globalization.NumberFormatInfo.InvariantInfo));
				}
				catch(Exception e)
				{
					Console.WriteLine(e.Message);
					r[i] = new RValue(0.0);
				}
			}
			return r;
		}
		
		/// <summary>
		/// Only "0" and "FALSE" (in any case) give false; every other item gives true, so "N" or
		/// "no" count as true here, unlike in getboolParam. The string must hold at least one item,
		/// since an empty list makes convertList return null.
		/// </summary>
		private bool[] convertBooleanList (string s)
		{
			string[] st = convertList(s);
			bool[] b = new bool[st.GetLength(0)];
			for (int i=0; i < st.GetLength(0); i++)
			{
				try
				{
					b[i] = st[i].CompareTo("0") != 0 && st[i].ToUpper().CompareTo("FALSE") != 0;
				}
				catch(Exception ex)
				{
					Console.WriteLine("Error converting boolean list " + ex.Message);
					b[i] = false;
				}
			}
			return b;
		}

		/// <summary>
		/// <para>Convert a string into a LineStyle. The string should be defined using</para>
		/// <para>[width]|[color]|[type]</para>
		/// <para>Where width is a integer number (usual value is 1)</para>
		/// <para>[color] is any valid Color (i.e. 000000 is black)</para>
		/// <para>[type] is one from NORMAL, DASHED, DOTS.</para>
		/// <example>
		/// <code>
		/// LineStyle l = convertLineStyle ("1|000000|NORMAL");
		/// </code></example>
		/// </summary>
		/// <param name="f">String encoding the line parameters</param>
		/// <returns></returns>
		public LineStyle convertLineStyle (string f)
		{
			// Expects "width|colour|type", optionally followed by "|alpha". Fewer than three items
			// return null, so an empty parameter leaves the caller's existing style in place.
			string[] s = convertList(f);
			if (s == null) return null;
			if (s.GetLength(0) < 3) return null;
			int o = 0;
			try
			{
				// The width is parsed as a double and truncated, so "1.7" becomes 1. Text that
				// cannot be parsed falls back to a width of 1.
				o = (int)Convert.ToDouble (s[0], System.Globalization.NumberFormatInfo.InvariantInfo);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Error converting double list " + ex.Message);
				o = 1;
			}
			int t = LineStyle.LINE_NORMAL;
			// The type name is case-sensitive: "DASHED" and "DOTS" are recognised, while anything
			// else, including "dashed", gives a normal line.
			if (s[2].CompareTo("DASHED")==0)	t = LineStyle.LINE_DASHED;
			if (s[2].CompareTo("DOTS")==0)	t = LineStyle.LINE_DOTS;
			Color c = convertColor (s[1]);
			// An optional fourth item is the alpha applied to the colour, for example
			// "1|000000|NORMAL|128".
			if (s.GetLength(0) > 3) c = convertColor (s[1], Convert.ToInt32(s[3]));
			try
			{
				return new LineStyle (o, c, t);
			}
			catch(Exception ex)
			{
				Console.WriteLine("Error converting linestyle " + ex.Message);
				return null;
			}
		}
		
		/// <summary>
		/// Build a chart according to the parameters of the ChartLoader and return the
		/// built chart.
		/// </summary>
		/// <returns></returns>
		public Chart buildChart()
		{
			// The locals gather the parts that are put into one Chart at the end. At most one
			// plotter of each kind is created, on the first series that needs it, and later series
			// of that kind join the same plotter.
			Color color;
			Font  fr = null;
			bool  isnull = false;

			Title 			title = null;
			HAxisLabel 		xlabel = null;
			VAxisLabel 		ylabel = null;
			VAxisLabel 		ylabel2 = null;
			Chart			chart;
		
			// Plotters
			LinePlotter 	lineChart = null;
			LinePlotter3D 	lineChart3D = null;
			BarPlotter 		barChart = null;
			BarPlotter3D	barChart3D = null;
			PiePlotter		pie = null;
			RadarPlotter	radar = null;
			string			sodbc;
			string			ssType;
			string			tempDatax;
			
			// xScale and yScale
			Scale 			xScale = new Scale ();
			Scale 			yScale = new Scale ();

			// Xaxis y Yaxis
			Axis			XAxis = null;
			Axis			YAxis = null;

			// Y2Axis
			Scale 			y2Scale = new Scale ();
			Axis			Y2Axis = null;

			LineStyle		ls;
			FillStyle		fs;
			Legend			legend = new Legend ();

			// Show tips:
			triggerEvents = this.getboolParam("CHART_TRIGGER_EVENTS",false);
			showTips = this.getboolParam("CHART_SHOW_TIPS",false);
			showPosition = this.getboolParam("CHART_SHOW_POSITION",false);
			// The database is opened before most other parameters are read, so that later values
			// starting with "ODBC:" can be fetched from it.
			sodbc = getParameter("ODBC_DATABASE","");
			if (sodbc.Length > 0)
			{
				odbc = new ODBCSource();
				odbc.open (sodbc);
			}
			tipColor = convertColor(getParameter("CHART_TIPS_COLOR","YELLOW"));
			tipFontColor = convertColor(getParameter("CHART_TIPS_FONT_COLOR","BLACK"));
			tipFont  = convertFont(getParameter("CHART_TIPS_FONT", "ARIAL|PLAIN|10"));
			htmlLinkTarget = getParameter("CHART_LINKS_TARGET", "_new");

			interactive = false;

			//---------------------------------------
			//	LINECHART PARAMS
			//---------------------------------------
			LineDataSerie.startingXValue = this.getIntParam("LINECHART_START_VALUE_X",0,ref isnull);

			//---------------------------------------------------
			//				BUILD CHART
			//---------------------------------------------------
			titleText = getParameter("TITLECHART","");
			// TITLECHART takes precedence over TITLE. With both empty, no Title object is created
			// and null goes to the Chart.
			if (titleText.CompareTo("") == 0) titleText = getParameter("TITLE","");
			if (titleText.CompareTo("") != 0)
			{
				title = new Title(titleText);
				titleFont = getParameter("TITLE_FONT","");
				fr = convertFont(titleFont);
				if (fr != null) title.font = fr;
				titleColor = getParameter("TITLE_COLOR","");
				// With "" as the default the value is never null, so the colour is always
				// assigned. An unset TITLE_COLOR yields black through convertColor.
				if (titleColor != null) title.color = convertColor (titleColor);
			}

			xLabel=getParameter("XLABEL","");
			if (xLabel.CompareTo("")!=0)
			{
				xlFont=getParameter("XLABEL_FONT","");
				fr = convertFont(xlFont);
				// A missing or unparseable label font falls back to Arial 12. The same fallback is
				// used for the Y and Y2 labels below.
				if (fr == null) fr = new Font (new FontFamily("Arial"), 12.0f);
				xlColor=getParameter("XLABEL_COLOR","");
				if (xlColor!=null) color = convertColor(xlColor);
				else color = Color.Black;
				xlabel = new HAxisLabel(xLabel, color, fr);
				xlabel.vertical = this.getboolParam("XLABEL_VERTICAL", false);
			}
			
			yLabel = getParameter("YLABEL","");
			if (yLabel.CompareTo("")!=0)
			{
				ylFont = getParameter("YLABEL_FONT","");
				fr = convertFont(ylFont);
				if (fr == null) fr = new Font (new FontFamily("Arial"), 12.0f);
				ylColor = getParameter("YLABEL_COLOR","");
				if (ylColor!=null) color=convertColor(ylColor);
				else color = Color.Black;
				ylabel = new VAxisLabel(yLabel,color,fr);
				ylabel.vertical = this.getboolParam("YLABEL_VERTICAL", false);
			}

			y2Label = getParameter("Y2LABEL","");
			if (y2Label.CompareTo("")!=0)
			{
				yl2Font = getParameter("Y2LABEL_FONT","");
				fr = convertFont(yl2Font);
				if (fr == null) fr = new Font (new FontFamily("Arial"), 12.0f);
				yl2Color = getParameter("Y2LABEL_COLOR","");
				if (yl2Color!=null) color=convertColor(yl2Color);
				else color = Color.Black;
				ylabel2 = new VAxisLabel(y2Label,color,fr);
				ylabel2.vertical = this.getboolParam("Y2LABEL_VERTICAL", false);
			}

			// Create scales
			if (this.getboolParam("XSCALE_LOG",false)) xScale = new LogScale();
			if (this.getboolParam("YSCALE_LOG",false)) yScale = new LogScale();
			if (this.getboolParam("Y2SCALE_LOG",false))y2Scale = new LogScale();
			
			// Log scale params
			int n = this.getIntParam("XSCALE_LOG_BASE",2,ref isnull);
			// The base is assigned only when it differs from 2. A base of 2, or an unset base,
			// leaves the LogScale with its own default.
			if ((n != 2) && (xScale is LogScale)) ((LogScale)xScale).scaleBase = n;
			n = this.getIntParam("YSCALE_LOG_BASE",2,ref isnull);
			if ((n != 2) && (yScale is LogScale)) ((LogScale)yScale).scaleBase = n;
			n = this.getIntParam("Y2SCALE_LOG_BASE",2,ref isnull);
			if ((n != 2) && (y2Scale is LogScale)) ((LogScale)y2Scale).scaleBase = n;

			// Read params and put them in xMin,xMax,yMin or yMax
			xMin	= this.getDoubleParam("XSCALE_MIN",0,ref isnull);
			// Min and max are set only when the parameter is present. A present but non-numeric
			// value still counts as present and returns 0, so XSCALE_MIN=abc sets the minimum to
			// 0.
			if (!isnull) xScale.min = xScale.givenMin = xMin;
			xMax	= this.getDoubleParam("XSCALE_MAX",0,ref isnull);
			if (!isnull) xScale.max = xScale.givenMax = xMax;
			
			yMin	= this.getDoubleParam("YSCALE_MIN",0,ref isnull);
			if (!isnull) yScale.min = yScale.givenMin = yMin;
			yMax	= this.getDoubleParam("YSCALE_MAX",0,ref isnull);
			if (!isnull) yScale.max = yScale.givenMax = yMax;
			y2Min	= this.getDoubleParam("Y2SCALE_MIN",0,ref isnull);
			if (!isnull) y2Scale.min = y2Scale.givenMin = y2Min;
			y2Max	= this.getDoubleParam("Y2SCALE_MAX",0,ref isnull);
			if (!isnull) y2Scale.max = y2Scale.givenMax = y2Max;
			
			// By default the X and Y axes are shown and the grids are hidden.
			xAxis 	= this.getboolParam("XAXIS",true);
			yAxis = this.getboolParam("YAXIS",true);
			gridX	= this.getboolParam("GRIDX",false);
			gridY	= this.getboolParam("GRIDY",false);

			// Tick intervals default to 1 scale unit, and big ticks default to every 5 ticks.
			tIx= this.getDoubleParam("TICK_INTERVALX",1,ref isnull);
			tIy= this.getDoubleParam("TICK_INTERVALY",1,ref isnull);
			
			tbIx = this.getIntParam("BIG_TICK_INTERVALX",5,ref isnull);
			// The big-tick lists are assigned only when their parameter is present. On a reused
			// loader, tbILX, tbILY and tbILY2 keep a list from an earlier build when the parameter
			// is later removed.
			if (getParameter("BIG_TICK_INTERVAL_LISTX","").Length > 0)
				tbILX = convertIntList (getParameter("BIG_TICK_INTERVAL_LISTX",""));
			tbIy = this.getIntParam("BIG_TICK_INTERVALY",5,ref isnull);
			if (getParameter("BIG_TICK_INTERVAL_LISTY","").Length > 0)
				tbILY = convertIntList (getParameter("BIG_TICK_INTERVAL_LISTY",""));
			vX=getParameter("XAXIS_LABELS","");
			vY=getParameter("YAXIS_LABELS","");

			// The defaults differ by axis: the X scale does not force exact limits, while the Y
			// and Y2 scales do unless told otherwise.
			xScale.exactMaxValue = this.getboolParam("XSCALE_EXACT_MAX",false);
			xScale.exactMinValue = this.getboolParam("XSCALE_EXACT_MIN",false);
			if (getParameter("XSCALE_PREF_MAXMIN","").Length > 0)
				xScale.preferred_MaxMin_values = convertDoubleList (getParameter("XSCALE_PREF_MAXMIN",""));
			yScale.exactMaxValue = this.getboolParam("YSCALE_EXACT_MAX",true);
			yScale.exactMinValue = this.getboolParam("YSCALE_EXACT_MIN",true);
			if (getParameter("YSCALE_PREF_MAXMIN","").Length > 0)
				yScale.preferred_MaxMin_values = convertDoubleList (getParameter("YSCALE_PREF_MAXMIN",""));
			
			y2Axis = this.getboolParam("Y2AXIS",false);
			gridY2 = this.getboolParam("GRIDY2",false);

			tIy2 = this.getDoubleParam("TICK_INTERVALY2",1,ref isnull);
			tbIy2 = this.getIntParam("BIG_TICK_INTERVALY2",5,ref isnull);
			if (getParameter("BIG_TICK_INTERVAL_LISTY2","").Length > 0)
				tbILY2 = convertIntList (getParameter("BIG_TICK_INTERVAL_LISTY2",""));

			vY2=getParameter("Y2AXIS_LABELS","");
			y2Scale.exactMaxValue = this.getboolParam("Y2SCALE_EXACT_MAX",true);
			y2Scale.exactMinValue = this.getboolParam("Y2SCALE_EXACT_MIN",true);
			if (getParameter("Y2SCALE_PREF_MAXMIN","").Length > 0)
				y2Scale.preferred_MaxMin_values = convertDoubleList (getParameter("Y2SCALE_PREF_MAXMIN",""));

			string ls1;
			// With XAXIS false, XAxis stays null and the Chart gets no horizontal axis, though the
			// plotters still use xScale.
			if (xAxis)
			{
				XAxis = new Axis(Axis.HORIZONTAL, xScale);
				XAxis.autoNumberOfTicks = this.getIntParam("XAXIS_AUTO_TICKS",0,ref isnull);
				if (getParameter("XAXIS_PREF_TICK_INTERVAL","").Length > 0)
					XAxis.ticks_preferred_Interval = convertDoubleList(getParameter("XAXIS_PREF_TICK_INTERVAL",""));
				if (this.getboolParam("XAXIS_START_WITH_BIG_TICK",false))
					XAxis.startWithBigTick = true;
				XAxis.logarithmicIntervals = this.getboolParam("TICK_LOG_INTERVALX",false);
				XAxis.axisFrame = this.getboolParam("XAXIS_CLOSED",false);
				XAxis.xscaleOnTop = this.getboolParam("XAXIS_ON_TOP",false);
				// The date format and step always receive a value, but useDates is switched on
				// only when XAXIS_DATE_STEP is actually present in the parameters.
				XAxis.dateLabelFormat = getParameter("XAXIS_DATE_FORMAT", "dd-MMM-yyyy");
				XAxis.dateStep = getParameter("XAXIS_DATE_STEP", "d");
				// An absent or invalid initial date becomes the current time through getDateParam.
				XAxis.initialDate = this.getDateParam("XAXIS_INITIAL_DATE","");
				if (this.getParameter("XAXIS_DATE_STEP","").Length > 0) XAxis.useDates = true;
				XAxis.tickLabelLength = this.getIntParam("XAXIS_TICK_TEXT_LINE",1000,ref isnull);
				XAxis.bigTickInterval = tbIx;
				XAxis.bigTickIntervalList = tbILX;
				XAxis.scaleTickInterval = tIx;
				// The pixel sizes default to the axis's current values, so an absent parameter
				// keeps them. Values are truncated to whole pixels.
				XAxis.tickPixels = (int)this.getDoubleParam("XAXIS_TICKPIXELS",XAxis.tickPixels,ref isnull);
				XAxis.bigTickPixels = (int)this.getDoubleParam("XAXIS_BIGTICKPIXELS",XAxis.bigTickPixels,ref isnull);
				XAxis.bigTicksGrid = gridX;
				if (vX.CompareTo("")!=0)
					XAxis.tickLabels = convertList(vX);
				// Only the exact words LINE, NO and SCALE change the zero-axis mode. Any other
				// text, or none, leaves the axis default.
				ls1=getParameter("CERO_XAXIS","");
				if (ls1.CompareTo("LINE")==0)
					XAxis.ceroAxis = Axis.CEROAXIS_LINE;
				if (ls1.CompareTo("NO")==0)
					XAxis.ceroAxis = Axis.CEROAXIS_NO;
				if (ls1.CompareTo("SCALE")==0)
					XAxis.ceroAxis = Axis.CEROAXIS_SCALE;
				ls=convertLineStyle(getParameter("CERO_XAXIS_STYLE",""));
				if (ls != null) XAxis.ceroAxisStyle = ls;
				ls=convertLineStyle(getParameter("XAXIS_STYLE",""));
				if (ls != null) XAxis.style = ls;
				ls=convertLineStyle(getParameter("XAXIS_GRID",""));
				if (ls != null) XAxis.gridStyle = ls;
				// Always assigned; an unset XAXIS_FONT_COLOR gives black rather than keeping the
				// axis's own colour.
				color = convertColor(getParameter("XAXIS_FONT_COLOR",""));
				XAxis.DescColor = color;
				fr = convertFont(getParameter("XAXIS_FONT",""));
				if (fr != null) XAxis.DescFont = fr;
				XAxis.IntegerScale = this.getboolParam("XAXIS_INTEGER",true);
				XAxis.scaleLabelFormat = getParameter("XAXIS_LABEL_FORMAT","");
				XAxis.tickAtBase = this.getboolParam("XAXIS_TICKATBASE",false);
				XAxis.verticalLabels = this.getboolParam("XAXIS_VERTICAL_LABELS",false);
			}
			
			// Mirrors the X axis block for the vertical axis. A false YAXIS leaves YAxis null.
			if (yAxis)
			{
				YAxis = new Axis(Axis.VERTICAL, yScale);
				YAxis.autoNumberOfTicks = this.getIntParam("YAXIS_AUTO_TICKS",0,ref isnull);
				if (getParameter("YAXIS_PREF_TICK_INTERVAL","").Length > 0)
					YAxis.ticks_preferred_Interval = convertDoubleList(getParameter("YAXIS_PREF_TICK_INTERVAL",""));
				YAxis.dateLabelFormat = getParameter("YAXIS_DATE_FORMAT", "dd-MMM-yyyy");
				YAxis.dateStep = getParameter("YAXIS_DATE_STEP", "d");
				YAxis.initialDate = this.getDateParam("YAXIS_INITIAL_DATE","");
				if (this.getParameter("YAXIS_DATE_STEP","").Length > 0) YAxis.useDates = true;
				YAxis.tickLabelLength = this.getIntParam("YAXIS_TICK_TEXT_LINE",1000,ref isnull);
				YAxis.axisFrame = this.getboolParam("YAXIS_CLOSED",false);
				YAxis.logarithmicIntervals = this.getboolParam("TICK_LOG_INTERVALY",false);
				YAxis.bigTickInterval = tbIy;
				YAxis.bigTickIntervalList = tbILY;
				YAxis.scaleTickInterval = tIy;
				YAxis.tickPixels = (int)this.getDoubleParam("YAXIS_TICKPIXELS",YAxis.tickPixels,ref isnull);
				YAxis.bigTickPixels = (int)this.getDoubleParam("YAXIS_BIGTICKPIXELS",YAxis.bigTickPixels,ref isnull);
				YAxis.bigTicksGrid = gridY;
				if (this.getboolParam("YAXIS_START_WITH_BIG_TICK",false))
					YAxis.startWithBigTick = true;
				if (vY.CompareTo("")!=0)
					YAxis.tickLabels = convertList(vY);
				ls1=getParameter("CERO_YAXIS","");
				if (ls1.CompareTo("LINE")==0)
					YAxis.ceroAxis = Axis.CEROAXIS_LINE;
				if (ls1.CompareTo("NO")==0)
					YAxis.ceroAxis = Axis.CEROAXIS_NO;
				if (ls1.CompareTo("SCALE")==0)
					YAxis.ceroAxis = Axis.CEROAXIS_SCALE;
				ls=convertLineStyle(getParameter("CERO_YAXIS_STYLE",""));
				if (ls != null) YAxis.ceroAxisStyle = ls;
				ls=convertLineStyle(getParameter("YAXIS_STYLE",""));
				if (ls != null) YAxis.style = ls;
				ls=convertLineStyle(getParameter("YAXIS_GRID",""));
				if (ls != null) YAxis.gridStyle = ls;
				color=convertColor(getParameter("YAXIS_FONT_COLOR",""));
				YAxis.DescColor = color;
				fr=convertFont(getParameter("YAXIS_FONT",""));
				if (fr != null) YAxis.DescFont = fr;
				YAxis.IntegerScale = this.getboolParam("YAXIS_INTEGER",true);
				YAxis.scaleLabelFormat = getParameter("YAXIS_LABEL_FORMAT","");
				YAxis.tickAtBase = this.getboolParam("YAXIS_TICKATBASE",false);
				YAxis.verticalLabels = this.getboolParam("YAXIS_VERTICAL_LABELS",false);
			}

			// The second Y axis is created only when Y2AXIS is true, which is not the default. Its
			// scale is still passed to every plotter, so series flagged for the second axis keep a
			// scale either way.
			if (y2Axis)
			{
				Y2Axis = new Axis(Axis.VERTICAL, y2Scale);
				Y2Axis.autoNumberOfTicks = this.getIntParam("Y2AXIS_AUTO_TICKS",0,ref isnull);
				if (getParameter("Y2AXIS_PREF_TICK_INTERVAL","").Length > 0)
					Y2Axis.ticks_preferred_Interval = convertDoubleList(getParameter("Y2AXIS_PREF_TICK_INTERVAL",""));
				Y2Axis.dateLabelFormat = getParameter("Y2AXIS_DATE_FORMAT", "dd-MMM-yyyy");
				Y2Axis.dateStep = getParameter("Y2AXIS_DATE_STEP", "d");
				Y2Axis.initialDate = this.getDateParam("Y2AXIS_INITIAL_DATE","");
				if (this.getParameter("Y2AXIS_DATE_STEP","").Length > 0) Y2Axis.useDates = true;
				if (this.getboolParam("Y2AXIS_START_WITH_BIG_TICK",false))
					Y2Axis.startWithBigTick = true;
				Y2Axis.logarithmicIntervals = this.getboolParam("TICK_LOG_INTERVALY2",false);
				Y2Axis.tickLabelLength = this.getIntParam("Y2AXIS_TICK_TEXT_LINE",1000,ref isnull);
				Y2Axis.bigTickInterval = tbIy2;
				Y2Axis.bigTickIntervalList = tbILY2;
				Y2Axis.scaleTickInterval = tIy2;
				Y2Axis.tickPixels = (int)this.getDoubleParam("Y2AXIS_TICKPIXELS",Y2Axis.tickPixels,ref isnull);
				Y2Axis.bigTickPixels = (int)this.getDoubleParam("Y2AXIS_BIGTICKPIXELS",Y2Axis.bigTickPixels,ref isnull);
				Y2Axis.bigTicksGrid = gridY2;
				if (vY2.CompareTo("")!=0)
					Y2Axis.tickLabels = convertList(vY2);
				ls1=getParameter("CERO_Y2AXIS","");
				if (ls1.CompareTo("LINE")==0)
					Y2Axis.ceroAxis = Axis.CEROAXIS_LINE;
				if (ls1.CompareTo("NO")==0)
					Y2Axis.ceroAxis = Axis.CEROAXIS_NO;
				if (ls1.CompareTo("SCALE")==0)
					Y2Axis.ceroAxis = Axis.CEROAXIS_SCALE;
				ls=convertLineStyle(getParameter("CERO_Y2AXIS_STYLE",""));
				if (ls != null) Y2Axis.ceroAxisStyle = ls;
				ls=convertLineStyle(getParameter("Y2AXIS_STYLE",""));
				if (ls != null) Y2Axis.style = ls;
				ls=convertLineStyle(getParameter("Y2AXIS_GRID",""));
				if (ls != null) Y2Axis.gridStyle = ls;
				color=convertColor(getParameter("Y2AXIS_FONT_COLOR",""));
				Y2Axis.DescColor = color;
				fr=convertFont(getParameter("Y2AXIS_FONT",""));
				if (fr != null) Y2Axis.DescFont = fr;
				Y2Axis.IntegerScale = this.getboolParam("Y2AXIS_INTEGER",true);
				Y2Axis.scaleLabelFormat = getParameter("Y2AXIS_LABEL_FORMAT","");
				Y2Axis.tickAtBase = this.getboolParam("Y2AXIS_TICKATBASE",false);
				Y2Axis.verticalLabels = this.getboolParam("Y2AXIS_VERTICAL_LABELS",false);
			}

			// LEGEND
			fs=convertFillStyle(getParameter("LEGEND_FILL",""));
			if (fs != null) legend.background = fs;
			ls=convertLineStyle(getParameter("LEGEND_BORDER",""));
			if (ls != null) legend.border = ls;
			color=convertColor(getParameter("LEGEND_COLOR",""));
			legend.color = color;
			fr=convertFont(getParameter("LEGEND_FONT",""));
			if (fr != null) legend.font = fr;
			legend.verticalLayout = this.getboolParam("LEGEND_VERTICAL",true);
			
			// Build plotter and data series
			pnumSeries=0;
			// Series are numbered from 1 and read until the first gap. If SERIE_3 or SERIE_DATA_3
			// is missing, series 4 and above are ignored even when they are defined.
			for (int j=1;j < maxSeriesPerPlotter; j++)
			{
				serieName    = getParameter ("SERIE_"+j,"");
				if (serieName.CompareTo("") == 0)
					break;
				pSeriesNames[j] = serieName;
				tempData[j] = getParameter ("SERIE_DATA_"+j,"");
				if (tempData[j].CompareTo("") == 0)
					break;
				// The type defaults to LINE. An unrecognised type matches none of the blocks
				// below, so that series gets no plotter, no legend entry and no formatting.
				ssType = getParameter ("SERIE_TYPE_"+j, "LINE");
				// Tips and links are read for every series, whatever its type. A non-empty link
				// list anywhere turns on link handling for the whole chart.
				tips[j] = convertVector (getParameter ("SERIE_TIPS_"+j,""));
				htmlLinks[j] = convertVector (getParameter ("SERIE_LINKS_"+j, ""));
				if (htmlLinks[j] != null) if (htmlLinks[j].size() > 0) activateHtmlLinks = true;
				// Reset so that a series of unknown type is skipped by the formatting step at the
				// end of the loop.
				pSeries[j]= null;

				if (ssType.CompareTo("LINE")==0 ||
					ssType.CompareTo("B-SPLINES")==0 ||
					ssType.CompareTo("CURVE")==0 ||
					ssType.CompareTo("LINE_LEAST_SQUARES")==0)
				{
					// The first line-family series decides the plotter class for all of them. With
					// SERIE_TYPE_1=CURVE and SERIE_TYPE_2=LINE, both are drawn by a CurvePlotter.
					if (lineChart == null)
					{
						if (ssType.CompareTo("LINE")==0) lineChart = new LinePlotter ();
						else lineChart = new CurvePlotter();
						lineChart.XScale = xScale;
						lineChart.YScale = yScale;
						lineChart.Y2Scale= y2Scale;
						lineChart.fixedLimits = this.getboolParam("LINECHART_FIXED_LIMITS",false);
                        lineChart.pointSize = this.getIntParam("LINECHART_POINT_SIZE",6,ref isnull);
						fs=convertFillStyle(getParameter("LINECHART_BACK",""));
						if (fs != null) lineChart.back = fs;
					}
					// The default line is 1 pixel, black and solid. SERIE_DRAW_LINE_j=false
					// removes the line entirely, which also changes the legend entry further down.
					ls = convertLineStyle(getParameter("SERIE_STYLE_"+j,""));
					if (ls == null) ls = new LineStyle(1,Color.Black, LineStyle.LINE_NORMAL);
					LineStyle lsv = convertLineStyle(getParameter("SERIE_V_STYLE_"+j,""));
					if (!getboolParam("SERIE_DRAW_LINE_"+j,true)) ls = null;
					
					tempLimits[j]= getParameter ("SERIE_MAX_DATA_"+j,"");
					tempMins [j] = getParameter ("SERIE_MIN_DATA_"+j,"");
					tempCloses [j] = getParameter ("SERIE_CLOSE_DATA_"+j,"");

					// Three data shapes are chosen by which optional lists are present: no maximum
					// list gives a plain line, maxima without closes give a max/min series, and
					// maxima with closes give an open-high-low-close series.
					if (tempLimits[j].Length == 0)
					{
						pSeries[j] = new LineDataSerie (convertNRValueList(tempData[j]),ls);
						((LineDataSerie)pSeries[j]).vstyle = lsv;
					}

					// Maxima without closes: minima are optional, and when they are absent only
					// the maximum side is supplied.
					if (tempLimits[j].Length > 0 &&  tempCloses[j].Length == 0) //no hay Closes ni candlesticks
					{
						pSeries[j] = new MaxMinDataSerie (convertNRValueList(tempData[j]),ls);
						if (tempMins[j].Length > 0)
						{
							((MaxMinDataSerie)pSeries[j]).setMaxMinValues(this.convertRValueList(tempLimits[j]),
						                                              		 this.convertRValueList(tempMins [j]));
						}
						else
						{
							((MaxMinDataSerie)pSeries[j]).setMaxMinValues(this.convertRValueList(tempLimits[j]), null);
						}
						((MaxMinDataSerie)pSeries[j]).drawLineEnd = this.getParameter("SERIE_LINE_END_"+j,"").ToUpper().CompareTo("TRUE") == 0;
						// MaxMinType is stored on the shared line plotter, so when several series
						// set it, the last one read decides how all of them are drawn.
						lineChart.MaxMinType = LinePlotter.MM_NORMAL;
						LineStyle lse = convertLineStyle (getParameter("SERIE_MAXMIN_STYLE_"+j,""));
						if (lse != null) ((MaxMinDataSerie)pSeries[j]).maxminStyle = lse;
						if (this.getParameter("SERIE_BUBBLE_"+j,"").ToUpper().CompareTo("TRUE") == 0)
						{
							((MaxMinDataSerie)pSeries[j]).bubbleChart = true;
							if (this.getParameter("SERIE_FILL_BUBBLE_"+j,"").ToUpper().CompareTo("TRUE") == 0)
								((MaxMinDataSerie)pSeries[j]).fillBubble = true;
							else
								((MaxMinDataSerie)pSeries[j]).fillBubble = false;
						}
					}

					// OHLC data: SERIE_DATA gives the first list, followed by closes, highs from
					// SERIE_MAX_DATA and lows from SERIE_MIN_DATA. SERIE_LINE_TYPE_j=CANDLESTICK
					// switches the drawing to candles.
					if (tempLimits[j].Length > 0 &&  tempCloses[j].Length > 0) //hay closes
					{
						pSeries[j] = new MaxMinDataSerie (convertNRValueList(tempData[j]),
							this.convertRValueList(tempCloses[j]),
							this.convertRValueList(tempLimits[j]),
							this.convertRValueList(tempMins [j]),ls);
						lineChart.MaxMinType = LinePlotter.MM_OHLC;
						((MaxMinDataSerie)pSeries[j]).drawLineEnd = false;
						if (this.getParameter("SERIE_LINE_TYPE_"+j,"").CompareTo("CANDLESTICK")==0)
							lineChart.MaxMinType = LinePlotter.MM_CANDLESTICK;
						if (this.getParameter("SERIE_CANDLE_POSITIVE_COLOR_"+j,"").Length > 0)
							((MaxMinDataSerie)pSeries[j]).positiveValueColor =
							                convertColor (this.getParameter("SERIE_CANDLE_POSITIVE_COLOR_"+j,""));
						if (this.getParameter("SERIE_CANDLE_NEGATIVE_COLOR_"+j,"").Length > 0)
							((MaxMinDataSerie)pSeries[j]).negativeValueColor =
							                convertColor (this.getParameter("SERIE_CANDLE_NEGATIVE_COLOR_"+j,""));
						((MaxMinDataSerie)pSeries[j]).openCloseWidth =
						                this.getIntParam ("SERIE_OPENCLOSE_WIDTH_"+j, 7, ref isnull);
						LineStyle lse = convertLineStyle (getParameter("SERIE_MAXMIN_STYLE_"+j,""));
						if (lse != null) ((MaxMinDataSerie)pSeries[j]).maxminStyle = lse;
					}

					// The interpolation type is set from the series type name; line, B-spline,
					// natural cubic curve and least-squares line each map to their own constant.
					if (ssType.CompareTo("LINE")==0)
						((LineDataSerie)pSeries[j]).lineType = LinePlotter.TYPE_LINE;
					
					if (ssType.CompareTo("B-SPLINES")==0)
						((LineDataSerie)pSeries[j]).lineType = LinePlotter.TYPE_B_SPLINES;
					if (ssType.CompareTo("CURVE")==0)
						((LineDataSerie)pSeries[j]).lineType = LinePlotter.TYPE_CUBIC_NATURAL;
					if (ssType.CompareTo("LINE_LEAST_SQUARES")==0)
						((LineDataSerie)pSeries[j]).lineType = LinePlotter.TYPE_LEAST_SQUARES_LINE;
					
					// Optional explicit X values. Without them, the series keeps whatever X
					// positions LineDataSerie assigns by default.
					tempDatax = getParameter("SERIE_DATAX_"+j,"");
					if (tempDatax.Length > 0)
						pSeries[j].setDatax(convertRValueList(tempDatax));

					pSeries[j].secondYAxis = getboolParam("SERIE_SECONDYAXIS_"+j,false);
					
					fs=convertFillStyle(getParameter("SERIE_FILL_"+j,""));
					if (fs != null) ((LineDataSerie)pSeries[j]).fillStyle = fs;
					fr=convertFont(getParameter ("SERIE_FONT_"+j,""));
					if (fr != null) ((LineDataSerie)pSeries[j]).valueFont = fr;
					color=convertColor(getParameter("SERIE_COLOR_"+j,""));
					((LineDataSerie)pSeries[j]).valueColor = color;
					color=convertColor(getParameter("SERIE_POINT_COLOR_"+j,""));
					((LineDataSerie)pSeries[j]).pointColor = color;
					((LineDataSerie)pSeries[j]).drawPoint = this.getboolParam("SERIE_POINT_"+j,false);
					
					string imageUrl = getParameter("SERIE_POINT_IMAGE_"+j,"");
					System.Drawing.Image im = null;
					if (imageUrl.CompareTo("") != 0)
					{
						try
						{
							if (imageUrl.IndexOf("http://") == 0)
							{
								WebClient wc = new WebClient();
								im = System.Drawing.Image.FromStream(wc.OpenRead(imageUrl));
							}
							else
							{
								if (imageUrl.IndexOf("file://") == 0)
									imageUrl = imageUrl.Substring(7);
								im = System.Drawing.Image.FromFile(imageUrl);
							}
						}
						catch(Exception ex)
						{
							Console.WriteLine(ex.Message);
						}
					}
					
					((LineDataSerie)pSeries[j]).pointImage = im;
					// Legend precedence: the point image first, then the series fill, then the
					// line style. When the line is switched off, a solid fill of the value colour
					// is shown instead.
					if (im != null)
						legend.addItem (pSeriesNames[j], im);
					else if (fs == null)
					{
						if (ls != null)
							legend.addItem (pSeriesNames[j], ls);
						else
							legend.addItem (pSeriesNames[j], new FillStyle(((LineDataSerie)pSeries[j]).valueColor));
					}
					else
						legend.addItem (pSeriesNames[j], fs);
					pSeries[j].name = pSeriesNames[j];
					lineChart.addSerie(pSeries[j]);
				}

				// 3D lines share one LinePlotter3D. It does not support max/min data or point
				// images as markers, and a point image is used only for the legend.
				if (ssType.CompareTo("LINE3D")==0)
				{
					if (lineChart3D == null)
					{
						lineChart3D = new LinePlotter3D ();
						lineChart3D.XScale = xScale;
						lineChart3D.YScale = yScale;
						lineChart3D.Y2Scale= y2Scale;
						lineChart3D.fixedLimits = this.getboolParam("LINECHART_FIXED_LIMITS",false);
						if (this.getParameter("LINECHART3D_BORDER","").Length > 0)
							lineChart3D.border = this.convertLineStyle(this.getParameter("LINECHART3D_BORDER",""));
						if (this.getParameter("LINECHART3D_DEPTH","").Length > 0)
							lineChart3D.depth = (int)this.getDoubleParam("LINECHART3D_DEPTH",20,ref isnull);
						if (this.getParameter("LINECHART3D_SEPARATOR","").Length > 0)
							lineChart3D.interLineSpace = (int)this.getDoubleParam("LINECHART3D_SEPARATOR",0,ref isnull);
						fs=convertFillStyle(getParameter("LINECHART3D_BACK",""));
						if (fs != null) lineChart3D.back = fs;
					}
					ls = convertLineStyle(getParameter("SERIE_STYLE_"+j,""));
					if (ls == null) ls = new LineStyle(1,Color.Black, LineStyle.LINE_NORMAL);
					// Unlike the 2D case, the line is dropped only when SERIE_DRAW_LINE_j is
					// exactly "N"; "false" or "n" keep it.
					if (getParameter("SERIE_DRAW_LINE_"+j,"") == "N")
						ls = null;
					// NULL entries are allowed here, giving gaps in the 3D line as in the 2D case.
					pSeries[j] = new LineDataSerie (convertNRValueList(tempData[j]), ls);

					tempDatax = getParameter("SERIE_DATAX_"+j,"");
					if (tempDatax.Length > 0)
						pSeries[j].setDatax(convertRValueList(tempDatax));
					pSeries[j].secondYAxis = getboolParam("SERIE_SECONDYAXIS_"+j,false);

					fs=convertFillStyle(getParameter("SERIE_FILL_"+j,""));
					if (fs != null) ((LineDataSerie)pSeries[j]).fillStyle = fs;
					fr=convertFont(getParameter ("SERIE_FONT_"+j,""));
					if (fr != null) ((LineDataSerie)pSeries[j]).valueFont = fr;
					color=convertColor(getParameter("SERIE_COLOR_"+j,""));
					((LineDataSerie)pSeries[j]).valueColor = color;
					
					string imageUrl = getParameter("SERIE_POINT_IMAGE_"+j,"");
					System.Drawing.Image im = null;
					if (imageUrl.CompareTo("") != 0)
					{
						try
						{
							if (imageUrl.IndexOf("http://") == 0)
							{
								WebClient wc = new WebClient();
								im = System.Drawing.Image.FromStream(wc.OpenRead(imageUrl));
							}
							else
							{
								if (imageUrl.IndexOf("file://") == 0)
									imageUrl = imageUrl.Substring(7);
								im = System.Drawing.Image.FromFile(imageUrl);
							}
						}
						catch(Exception ex)
						{
							Console.WriteLine(ex.Message);
						}
					}
					if (im != null)
						legend.addItem (pSeriesNames[j], im);
					else if (fs == null)
					{
						if (ls != null)
							legend.addItem (pSeriesNames[j], ls);
						else
							legend.addItem (pSeriesNames[j], new FillStyle(((LineDataSerie)pSeries[j]).valueColor));
					}
					else
						legend.addItem (pSeriesNames[j], fs);
					pSeries[j].name = pSeriesNames[j];
					lineChart3D.addSerie(pSeries[j]);
				}
				
				//---------------------------------------
				//	RADAR CONSTRUCTION
				//---------------------------------------
				if (ssType.CompareTo("RADAR")==0)
				{
					// All radar series share one plotter, and radar-wide settings are read after
					// the loop. Data uses convertRValueList, so "NULL" becomes 0 instead of a gap.
					if (radar == null) radar = new RadarPlotter();
					ls = convertLineStyle(getParameter("SERIE_STYLE_"+j,""));
					if (ls == null) ls = new LineStyle(1,Color.Black, LineStyle.LINE_NORMAL);
					pSeries[j] = new LineDataSerie (convertRValueList(tempData[j]),ls);
					fs=convertFillStyle(getParameter("SERIE_FILL_"+j,""));
					if (fs != null) ((LineDataSerie)pSeries[j]).fillStyle = fs;
					if (fs == null) legend.addItem (pSeriesNames[j], ls);
					else			legend.addItem (pSeriesNames[j], fs);

					fr=convertFont(getParameter ("SERIE_FONT_"+j,""));
					if (fr != null) ((LineDataSerie)pSeries[j]).valueFont = fr;
					color=convertColor(getParameter("SERIE_COLOR_"+j,""));
					((LineDataSerie)pSeries[j]).valueColor = color;
					color=convertColor(getParameter("SERIE_POINT_COLOR_"+j,""));
					((LineDataSerie)pSeries[j]).pointColor = color;
					((LineDataSerie)pSeries[j]).drawPoint = this.getboolParam("SERIE_POINT_"+j,false);
					pSeries[j].name = pSeriesNames[j];
					radar.addSerie(pSeries[j]);
				}

				if (ssType.CompareTo("BAR3D")==0)
				{
					// The bar fill comes from SERIE_STYLE_j, else from SERIE_BAR_STYLE_j, else it
					// is solid blue. That same fill is used as the legend swatch.
					fs=convertFillStyle(getParameter("SERIE_STYLE_"+j,""));
					if (fs == null) fs=convertFillStyle(getParameter("SERIE_BAR_STYLE_"+j,""));
					if (fs == null) fs = new FillStyle (Color.Blue);
					pSeries[j] = new BarDataSerie (convertRValueList(tempData[j]),fs);
					if (getParameter("SERIE_NEGATIVE_STYLE_"+j,"").Length > 0)
						((BarDataSerie)pSeries[j]).negativeStyle = convertFillStyle(getParameter("SERIE_NEGATIVE_STYLE_"+j,""));
					legend.addItem (pSeriesNames[j], fs);
					// Per-bar colours, applied in order to the bars of this series. Each item is a
					// colour name or hex value and is used fully opaque.
					if (getParameter("SERIE_BARS_COLORS_"+j,"").Length > 0)
					{
						string[] colors = convertList (getParameter("SERIE_BARS_COLORS_"+j,""));
						((BarDataSerie)pSeries[j]).barStyles = new FillStyle[colors.GetLength(0)];
						for (int k=0; k < colors.GetLength(0); k++)
							((BarDataSerie)pSeries[j]).barStyles[k] = new FillStyle(convertColor(colors[k]));
					}
					fr=convertFont(getParameter ("SERIE_FONT_"+j,""));
					if (fr != null) ((BarDataSerie)pSeries[j]).valueFont = fr;
					color=convertColor(getParameter("SERIE_COLOR_"+j,""));
					((BarDataSerie)pSeries[j]).valueColor = color;
					pSeries[j].secondYAxis = getboolParam("SERIE_SECONDYAXIS_"+j,false);
					string bt=getParameter("SERIE_BORDER_TYPE_"+j,"");
					if (bt.CompareTo("LOWERED")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_LOWERED;
					if (bt.CompareTo("RAISED")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_RAISED;
					if (bt.CompareTo("NO")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_NO;
					if (bt.CompareTo("NORMAL")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_NORMAL;
					ls=convertLineStyle(getParameter("SERIE_BORDER_"+j,""));
					if (ls != null) ((BarDataSerie)pSeries[j]).border = ls;
					// Plotter-wide options are read once, when the first BAR3D series is met.
					// Later BAR3D series only add their data.
					if (barChart3D == null)
					{
						barChart3D = new BarPlotter3D ();
						barChart3D.XScale = xScale;
						barChart3D.YScale = yScale;
						barChart3D.Y2Scale= y2Scale;
						barChart3D.barsBase = getDoubleParam("BARCHART_BASE",0,ref isnull);
						if (this.getParameter("BARCHART3D_DEPTH","").Length > 0)
							barChart3D.depth = (int)this.getDoubleParam("BARCHART3D_DEPTH",20,ref isnull);
						barChart3D.fullDepth = this.getParameter("BARCHART3D_FULL_DEPTH","").ToUpper().CompareTo("TRUE")==0;
						fs=convertFillStyle(getParameter("BARCHART3D_BACK",""));
						if (fs != null) barChart3D.back = fs;
						barChart3D.cumulative = getboolParam ("BARCHART_CUMULATIVE", false);
					}
					// Read again for every series, but the key has no series number, so each
					// series sets the same value.
					barChart3D.verticalBars = getboolParam("BARCHART_VERTICAL",true);
					pSeries[j].name = pSeriesNames[j];
					barChart3D.addSerie (pSeries[j]);
				}
				
				//---------------------------------------
				//	BAR CHART
				//---------------------------------------
				if (ssType.CompareTo("BAR")==0)
				{
					fs=convertFillStyle(getParameter("SERIE_STYLE_"+j,""));
					if (fs == null) fs=convertFillStyle(getParameter("SERIE_BAR_STYLE_"+j,""));
					if (fs == null) fs = new FillStyle (Color.Blue);
					pSeries[j] = new BarDataSerie (convertRValueList(tempData[j]),fs);
					((BarDataSerie)pSeries[j]).addBarsBase(this.convertRValueList(getParameter("SERIE_BARS_START_"+j,"")));
					tempDatax = getParameter("SERIE_DATAX_"+j,"");
					if (tempDatax.Length > 0)
						pSeries[j].setDatax(convertRValueList(tempDatax));
					if (getParameter("SERIE_NEGATIVE_STYLE_"+j,"").Length > 0)
						((BarDataSerie)pSeries[j]).negativeStyle = convertFillStyle(getParameter("SERIE_NEGATIVE_STYLE_"+j,""));
					legend.addItem (pSeriesNames[j], fs);
					if (getParameter("SERIE_BARS_COLORS_"+j,"").Length > 0)
					{
						string[] colors = convertList (getParameter("SERIE_BARS_COLORS_"+j,""));
						((BarDataSerie)pSeries[j]).barStyles = new FillStyle[colors.GetLength(0)];
						for (int k=0; k < colors.GetLength(0); k++)
							((BarDataSerie)pSeries[j]).barStyles[k] = new FillStyle(convertColor(colors[k]));
					}
					fr=convertFont(getParameter ("SERIE_FONT_"+j,""));
					if (fr != null) ((BarDataSerie)pSeries[j]).valueFont = fr;
					color=convertColor(getParameter("SERIE_COLOR_"+j,""));
					((BarDataSerie)pSeries[j]).valueColor = color;
					pSeries[j].secondYAxis = getboolParam("SERIE_SECONDYAXIS_"+j,false);
					string bt=getParameter("SERIE_BORDER_TYPE_"+j,"");
					if (bt.CompareTo("LOWERED")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_LOWERED;
					if (bt.CompareTo("RAISED")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_RAISED;
					if (bt.CompareTo("NO")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_NO;
					if (bt.CompareTo("NORMAL")==0)
						((BarDataSerie)pSeries[j]).borderType = BarDataSerie.BORDER_NORMAL;
					ls=convertLineStyle(getParameter("SERIE_BORDER_"+j,""));
					if (ls != null) ((BarDataSerie)pSeries[j]).border = ls;
					if (barChart == null)
					{
						barChart = new BarPlotter();
						barChart.XScale = xScale;
						barChart.YScale = yScale;
						barChart.Y2Scale= y2Scale;
						barChart.barAtAxis = this.getboolParam("BARCHART_BAR_AT_AXIS",false);
						barChart.barsBase = getDoubleParam("BARCHART_BASE",0,ref isnull);

						fs=convertFillStyle(getParameter("BARCHART_BACK",""));
						if (fs != null) barChart.back = fs;
						barChart.cumulative = getboolParam ("BARCHART_CUMULATIVE", false);
						if (getboolParam ("BARCHART_CUMULATIVE_BACK_COMPATIBLE", false))
							barChart.cumulativeBackwardsCompatible = true;
						barChart.eventChart = getboolParam ("BARCHART_EVENTCHART", false);
					}
					barChart.verticalBars = getboolParam("BARCHART_VERTICAL",true);
					pSeries[j].name = pSeriesNames[j];
					barChart.addSerie(pSeries[j]);
				}
				//---------------------------------------------
				//		PIE CONSTRUCTION
				//---------------------------------------------
				if (ssType.CompareTo("PIE")==0)
				{
					// Slice styles come from PIE_STYLE_1 onward and stop at the first missing or
					// empty one, up to 49. Every PIE series reuses this list and adds the same
					// PIE_NAME_k legend entries again.
					FillStyle[] fl = new FillStyle[50];
					for(int k=1;k<50;k++)
					{
						fs=convertFillStyle(getParameter("PIE_STYLE_"+k,""));
						if (fs != null) fl[k-1] = fs;
						else break;
						legend.addItem (getParameter("PIE_NAME_"+k,""), fs);
					}
					bool[] together = null;
					string[] labs   = null;
					if (getParameter("SERIE_LABELS_"+j,"").Length > 0)
						labs = getSParamVector ("SERIE_LABELS_"+j);
					if (getParameter ("SERIE_TOGETHER_"+j,"").Length > 0)
						together = convertBooleanList (getParameter ("SERIE_TOGETHER_"+j,""));
					pSeries[j] = new PieDataSerie (convertRValueList(tempData[j]), fl, together, labs);
					fr=convertFont(getParameter ("SERIE_FONT_"+j,""));
					if (fr != null) ((PieDataSerie)pSeries[j]).valueFont = fr;
					// The literal text "NULL" removes the value font. convertFont returned null
					// for it just above, so that step changed nothing.
					if (getParameter ("SERIE_FONT_"+j,"").CompareTo("NULL") == 0)
						((PieDataSerie)pSeries[j]).valueFont = null;
					color=convertColor(getParameter("SERIE_COLOR_"+j,""));
					((PieDataSerie)pSeries[j]).valueColor = color;
					((PieDataSerie)pSeries[j]).drawPercentages =
					getboolParam("SERIE_PERCENTAGES_"+j,true);
					// The label distance is applied only when the parameter is present, otherwise
					// the series default stays.
					double d0 = this.getDoubleParam("SERIE_DISTCENTER_"+j,0,ref isnull);
					if (!isnull) ((PieDataSerie)pSeries[j]).textDistanceToCenter = d0;
					if (pie == null)
					{
						pie = new PiePlotter();
						pie.labelFormat = getParameter("PIE_LABEL_FORMAT","");
					}
					pSeries[j].name = pSeriesNames[j];
					pie.addSerie(pSeries[j]);
				}
				// Applies to every recognised series type. The default "{0:F2}" is a .NET
				// composite format that shows two decimals, so 3.14159 is printed as 3.14.
				if (pSeries[j] != null)
				{
					pSeries[j].valueFormat = getParameter("SERIE_FORMAT_"+j,"{0:F2}");
					if (getParameter("SERIE_DATA_LABELS_"+j,"").Length > 0)
						pSeries[j].dataLabels = convertList(this.getParameter("SERIE_DATA_LABELS_"+j,""));
				}
			}
			
			//--------------------------------------
			//	Linechart params
			//--------------------------------------
			if (lineChart != null)
				if (lineChart is CurvePlotter)
                    ((CurvePlotter)lineChart).segments = getIntParam("CURVECHART_SEGMENTS",24,ref isnull);
			
			//--------------------------------------
			//	BarChart params
			//--------------------------------------
			double dd0;
			// Bar sizing is read after all series, and the same BARCHART_ keys also drive the 3D
			// bar plotter below. Each value is applied only when present.
			if (barChart != null)
			{
				barChart.summedLabels = getboolParam("BARCHART_SUMMED_LABELS",true);
				int ti = getIntParam("BARCHART_BARWIDTH",0,ref isnull);
				if (!isnull) barChart.barWidth = ti;
				ti = getIntParam("BARCHART_BARSPACE",0,ref isnull);
				if (!isnull) barChart.interBarSpace = ti;
				dd0 = getDoubleParam("BARCHART_GROUPSPACE",0,ref isnull);
				if (!isnull) barChart.InterGroupSpace = dd0;
			}

			//--------------------------------------
			//	BarChart3D params
			//--------------------------------------
			if (barChart3D!=null)
			{
				barChart3D.summedLabels = getboolParam("BARCHART_SUMMED_LABELS",true);
				int ti = getIntParam("BARCHART_BARWIDTH",0,ref isnull);
				if (!isnull) barChart3D.barWidth = ti;
				ti = getIntParam("BARCHART_BARSPACE",0,ref isnull);
				if (!isnull) barChart3D.interBarSpace = ti;
				dd0 = getDoubleParam("BARCHART_GROUPSPACE",0,ref isnull);
				if (!isnull) barChart3D.InterGroupSpace = dd0;
			}

			//--------------------------------------
			//	Radarchart params
			//--------------------------------------
			double d1;
			// Radar-wide options, applied after all radar series have been added to the plotter.
			if (radar != null)
			{
				d1 = getDoubleParam("RADARCHART_RADIUS",0,ref isnull);
				if (!isnull) radar.radiusModifier = d1;
				radar.drawCircle = getboolParam("RADARCHART_CIRCLE",false);
				fs = convertFillStyle(getParameter("RADARCHART_BACK",""));
				if (fs != null) radar.backStyle = fs;
				if (getParameter("RADARCHART_POINT_COLORS_SCALE","").Length > 0)
					radar.pointColorScale = convertDoubleList(getParameter("RADARCHART_POINT_COLORS_SCALE",""));
				if (getParameter("RADARCHART_POINT_COLORS","").Length > 0)
				{
					string[] t = convertList (getParameter("RADARCHART_POINT_COLORS",""));
					radar.pointColors = new Color[t.GetLength(0)];
					for (int i=0;i<t.GetLength(0);i++)
						radar.pointColors[i] = convertColor (t[i]);
				}
				if (getParameter("RADARCHART_FACTOR_COLORS","").Length > 0)
				{
					string[] t = convertList (getParameter("RADARCHART_FACTOR_COLORS",""));
					radar.factorColors = new Color[t.GetLength(0)];
					for (int i=0;i<t.GetLength(0);i++)
						radar.factorColors[i] = convertColor (t[i]);
				}
				ls=convertLineStyle(getParameter("RADARCHART_BORDER",""));
				if (ls != null) radar.border = ls;
				ls=convertLineStyle(getParameter("RADARCHART_GRID",""));
				if (ls != null) radar.gridStyle = ls;
				fr=convertFont(getParameter("RADARCHART_GRID_FONT",""));
				if (fr != null) radar.gridFont = fr;
				radar.gridFontColor=convertColor(getParameter("RADARCHART_GRID_FONT_COLOR",""));
				fr=convertFont(getParameter("RADARCHART_FACTOR_FONT",""));
				if (fr != null) radar.factorFont = fr;
				radar.factorColor=convertColor(getParameter("RADARCHART_FACTOR_COLOR",""));
				string glist = getParameter("RADARCHART_FACTOR_MAX","");
				if (glist.Length > 0) radar.factorMaxs = convertDoubleList (glist);
				glist = getParameter("RADARCHART_FACTOR_MIN","");
				if (glist.Length > 0) radar.factorMins = convertDoubleList (glist);
				glist = getParameter("RADARCHART_FACTOR_NAMES","");
				if (glist.Length > 0) radar.factorNames= convertList (glist);
				
				// The tick count is parsed with no fallback, so a non-numeric RADARCHART_TICKS
				// lets the conversion exception leave buildChart.
				glist = getParameter("RADARCHART_TICKS","");
				if (glist.Length > 0)
					radar.ticks = Convert.ToInt32(glist);
			}

			//--------------------------------------
			//		PIE CHART params
			//--------------------------------------
			double d2;
			// Pie-wide options. The radius modifier is applied only when present, and the border
			// and label line styles only when they parse.
			if (pie != null)
			{
				d2 = getDoubleParam("PIECHART_RADIUS",0,ref isnull);
				if (!isnull) pie.radiusModifier = d2;
				pie.effect3D = getboolParam("PIECHART_3D",false);
				ls = convertLineStyle(getParameter("PIE_BORDER",""));
				if (ls != null) pie.border = ls;
				ls = convertLineStyle(getParameter("PIE_LABEL_LINE",""));
				if (ls != null) pie.labelLine = ls;
			}

			//-------------------------------------
			//		CHART CONSTRUCTION
			//-------------------------------------
			Plotter fp = null;
			// Picks the main plotter in a fixed order of precedence: bars, 3D bars, 3D lines,
			// lines, pie, then radar. With both BAR and LINE series, the bar plotter is the main
			// one and the line plotter is added later.
			if (fp == null) fp = barChart;
			if (fp == null) fp = barChart3D;
			if (fp == null) fp = lineChart3D;
			if (fp == null) fp = lineChart;
			if (fp == null) fp = pie;
			if (fp == null) fp = radar;
			
			chart = null;
			// A pie or radar main plotter gets no axes. When there are no series at all, fp and
			// pie are both null, so this line builds a chart with no plotter and no axes.
			if (fp == pie) chart = new Chart (title, fp, null, null);
			if (fp == radar) chart = new Chart (title,fp , null, null);
			if (chart == null) chart = new Chart (title, fp, XAxis , YAxis);

			chart.repaintAll = true;
			chart.XLabel	 = xlabel;
			chart.YLabel	 = ylabel;
			chart.Y2Label	 = ylabel2;

			// The second Y axis is attached only when Y2AXIS created it.
			if (Y2Axis!=null) chart.setY2Scale(Y2Axis);
			
			// add others plotters
			if (pie!=null && pie!=fp) chart.addPlotter(pie);
			if (lineChart!=null && lineChart!=fp) chart.addPlotter(lineChart);
			if (lineChart3D!=null && lineChart3D!=fp) chart.addPlotter(lineChart3D);
			if (barChart3D!=null && barChart3D!=fp) chart.addPlotter (barChart3D);
			if (barChart!=null && barChart!=fp) chart.addPlotter (barChart);
			if (radar!=null && radar!=fp) chart.addPlotter (radar);
			
			// set layout
			if (this.getboolParam( "LEGEND",true )) chart.legend = legend;
			// Only RIGHT, BOTTOM and TOP are recognised. Any other value leaves the chart's own
			// default layout.
			ls1 = getParameter("LEGEND_POSITION","RIGHT");
			if (ls1.CompareTo("RIGHT")==0)	chart.layout = Chart.LAYOUT_LEGEND_RIGHT;
			if (ls1.CompareTo("BOTTOM")==0)	chart.layout = Chart.LAYOUT_LEGEND_BOTTOM;
			if (ls1.CompareTo("TOP")==0)	chart.layout = Chart.LAYOUT_LEGEND_TOP;
			
			// Each margin is applied only when its parameter is present. An invalid value counts
			// as present and sets 0.
			double dmargin=getDoubleParam("LEFT_MARGIN",0,ref isnull);
			if (!isnull) chart.leftMargin = dmargin;
			dmargin=getDoubleParam("RIGHT_MARGIN",0,ref isnull);
			if (!isnull) chart.rightMargin = dmargin;
			dmargin=getDoubleParam("TOP_MARGIN",0,ref isnull);
			if (!isnull) chart.topMargin = dmargin;
			dmargin=getDoubleParam("LEGEND_MARGIN",0,ref isnull);
			if (!isnull) chart.legendMargin = dmargin;
			dmargin=getDoubleParam("BOTTOM_MARGIN",0,ref isnull);
			if (!isnull) chart.bottomMargin = dmargin;
			
			// Border and back
			ls=convertLineStyle(getParameter("CHART_BORDER",""));
			if (ls != null) chart.border = ls;
			fs=convertFillStyle(getParameter("CHART_FILL",""));
			if (fs != null) chart.back = fs;
			if (this.getboolParam("CHART_FULL_XAXIS",false)) chart.fullXAxis = true;
			// Unlike the margins above, this is always assigned, and it becomes 0 when the
			// parameter is absent.
			chart.secondYAxisMargin = this.getDoubleParam("CHART_SECOND_AXIS_MARGIN",0,ref isnull);
			
			// Back image
			string backimg = getParameter("BACK_IMAGE","");
			if (backimg.CompareTo("") != 0)
			{
				System.Drawing.Image im=null;
				try
				{
					if (backimg.IndexOf("http://") == 0)
					{
						WebClient wc = new WebClient();
						im = System.Drawing.Image.FromStream(wc.OpenRead(backimg));
					}
					else
					{
						if (backimg.IndexOf("file://") == 0)
							backimg = backimg.Substring(7);
						im = System.Drawing.Image.FromFile(backimg);
					}
					chart.backImage = im;
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
			
			// Repaint
			chart.repaintAll = true;

			// Activate repaint always when printing as HTML MAP.
			chart.repaintAlways = true;
			
			// Kept for getHTMLImageMap, which reads the plotters and series of this chart.
			gChart = chart;

			// Image size:
			chart.virtualWidth = (int)getDoubleParam("CHART_WIDTH",0,ref isnull);
			chart.virtualHeight = (int)getDoubleParam("CHART_HEIGHT",0,ref isnull);

            if (this.getParameter("DOUBLE_BUFFERING","").ToUpper().CompareTo("NO") == 0)
                chart.doubleBuffering = false;

			// A positive CHART_WIDTH or CHART_HEIGHT marks the chart as interactive. Otherwise
			// both are zeroed and paintDirect is forced to true, which overrides PAINT_DIRECT=NO
			// read in build.
			if (chart.virtualWidth > 0 || chart.virtualHeight > 0) 
			{
				// This means it is a WEB chart...
				interactive = true;
			}
			else
			{
				chart.virtualWidth = 0;
				chart.virtualHeight = 0;
				this.paintDirect = true;
			}
			// Selection is needed by any of the pointer features: position display, tips, events
			// or HTML links.
			if (showPosition || showTips || triggerEvents || activateHtmlLinks)
				chart.activateSelection = true;
			int w=500;
			int h=500;
			try
			{
				// Both sizes are parsed as 16-bit integers. If WIDTH fails, both stay 500. If only
				// HEIGHT fails, the parsed width is kept. Values such as "600.5" or anything over
				// 32767 fail.
				w = Convert.ToInt16(getParameter("WIDTH","500"));
				h = Convert.ToInt16(getParameter("HEIGHT","500"));
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			chart.setSize(w,h);
			// Closes the connection opened at the start, so "ODBC:" values are no longer resolved
			// after the build returns.
			if (odbc != null)
			{
				odbc.close();
				odbc = null;
			}

			return chart;
		}
		
		/// <summary>
		/// Gets a String with the HTML IMAGE MAP for a given built chart (HTML-MAP name should be provided).
		/// </summary>
		/// <param name="name">Name of the map.</param>
		/// <returns></returns>
		public string getHTMLImageMap (string name)
		{
			// Requires a prior buildChart, since gChart must be set. Each hot area of each series
			// becomes one polygon AREA. The map text is built as given, with name, tips and links
			// inserted without any escaping.
			string t = "<MAP NAME=\""+name+"\" >";
			Chart c = this.gChart;
			for (int pc = 0; pc < c.Plotters.GetLength(0); pc++)
			{
				if (c.Plotters[pc] != null)
				{
					for (int i=0; i < c.Plotters[pc].getSeriesCount(); i++)
					{
						DataSerie d = c.Plotters[pc].getSerie(i);
						// The j-th hot area of a series is matched with the j-th tip and the j-th
						// link of that series.
						for (int j=0; j < d.hotAreas.size(); j++)
						{
							Polygon p = (Polygon)d.hotAreas.elementAt(j);
							t += "<AREA SHAPE=POLY COORDS=\"";
							for (int k = 0; k < p.size(); k++)
							{
								if (k > 0)t += ", ";
								// Coordinates are written as "x, y, x, y, ...", the form that
								// polygon areas in HTML image maps expect.
								t += "" + p.getX(k) + ", " + p.getY(k);
							}
							t += "\"";
							if (showTips)
							{
								string tip = "";
								// The series is found by comparing its name with pSeriesNames.
								// When two series share a name, the last matching number supplies
								// the tip.
								for (int k=0;k<pSeriesNames.GetLength(0); k++)
									if (pSeriesNames[k] != null && pSeriesNames[k].CompareTo(c.Plotters[pc].getSerie(i).name) == 0)
									{
										if (tips.GetLength(0) > k)
											if (tips[k] != null)
												if (tips[k].size() > j)
													tip = (string)tips[k].elementAt(j);
									}
								t = t + " ALT=\"" + tip + "\"";
							}
							string link = "";
							string target = "";
							// A link is written only when its entry is non-empty, and it always
							// uses htmlLinkTarget as the target.
							for (int k=0;k<pSeriesNames.GetLength(0); k++)
								if (pSeriesNames[k] != null && pSeriesNames[k].CompareTo(c.Plotters[pc].getSerie(i).name) == 0)
								{
									if (htmlLinks.GetLength(0)>k)
										if (htmlLinks[k] != null)
											if (htmlLinks[k].size() > j)
												if (((string)htmlLinks[k].elementAt(j)).Length  > 0)
												{
													link = (string)htmlLinks[k].elementAt(j);
													target = htmlLinkTarget;
												}
								}
							if (link.Length > 0)
								t = t + " HREF=\"" + link + "\" TARGET=\"" + target + "\"";
							t += ">";
						}
					}
				}
			}
			t += "</MAP>";
			return t;
		}

		/// <summary>
		/// Loads "KEY=value" lines into the parameter store. Lines without '=' are skipped, and a
		/// repeated key keeps the value from its last line.
		/// </summary>
		private void readFile (string fileName, string userpsw)
		{
			string buff = "";
			string param = "";
			string val = "";
			string line = "";
			bool found = false;
			try
			{
			
				StreamReader f = null;
                if (fileName.IndexOf("file://")!= 0 && fileName.IndexOf("://")!=-1)
				{
					WebClient wc = new WebClient();
					f = new StreamReader(wc.OpenRead(fileName));
				}
				else
				{
					if (fileName.IndexOf("file://")==0)
						fileName = fileName.Substring(7);
					f = new StreamReader(fileName);
				}
                using (f)
                    while ((line = f.ReadLine()) != null) buff += line + (char)13 + (char)10;
			}
			catch(Exception e)
			{
				Console.WriteLine("Could read: " + fileName + " " + e.Message);
				// The failure is logged and then rethrown, so callers of loadFromFile see the
				// original exception.
				throw;
			}
			
			line = "";
			
			// Cuts one line at a time at CRLF or a bare LF, whichever comes first. The last line
			// is taken as it is when no break remains.
			while (buff.Length > 0)
			{
				int i = buff.IndexOf("" + (char)13+(char)10);
				int j = buff.IndexOf("" + (char)10);
				if (i <= j && i >= 0)
				{
					line = buff.Substring(0, i);
					buff = buff.Substring(i+2);
				}
				if (i > j && j >= 0)
				{
					line = buff.Substring(0, j);
					buff = buff.Substring(j+1);
				}
				if (j == -1 && i == -1)
				{
					line = buff;
					buff = "";
				}
				// The line is split at the first '=', so values may themselves contain '='. Keys
				// are upper-cased but not trimmed: "title = x" is stored under "TITLE " with value
				// " x" and does not match TITLE.
				i = line.IndexOf("=");
				if (i > -1)
				{
					param = line.Substring(0, i);
					val   = line.Substring(i+1);
					param = param.ToUpper();
					// if the param already exists, its value is updated
					found = false;
					// An existing key is updated in place, which keeps its original position in
					// the store.
					for (int p=0;p<plcount; p++)
						if (plParams[p].CompareTo(param)==0)
						{
							plValues[p] = val;
							found = true;
						}
					if (!found)
					{
						plParams[plcount] = param;
						plValues[plcount] = val;
						plcount++;
					}
				}
			}
		}

		/// <summary>
		/// Get the number of loaded parameters that are in the ChartLoader.
		/// </summary>
		/// <returns>Number of params</returns>
		public int getLoadedParametersCount () { return plcount; }

		/// <summary>
		/// Get the name of the loaded parameter of a given index.
		/// </summary>
		/// <param name="i">Index of parameter.</param>
		/// <returns>String with name.</returns>
		public string getLoadedParameter (int i) { return plParams[i]; }

		/// <summary>
		/// Get the value of the loaded parameter of a given index.
		/// </summary>
		/// <param name="i">Index of parameter.</param>
		/// <returns>String with value.</returns>
		public string getLoadedValue (int i) { return plValues[i]; }

		/// <summary>
		/// The file that build re-reads when reReadFile is true. An empty name disables the
		/// re-read.
		/// </summary>
		private string dataFile = "";
		/// <summary>
		/// Sets the name of the file where are stored all parameters. 
		/// </summary>
		/// <param name="df">Name of data file</param>
		public void setDataFile (string df)
		{
			dataFile = df;
		}

		/// <summary>
		/// <para>This is the main procedure for building a chart.</para>
		/// <para>It is very important that all parameters are previously loaded
		/// using loadFromFile or setParameter.</para>
		/// </summary>
		/// <param name="Clear">If params where loaded before, there are cleared if Clear is true.</param>
		/// <param name="reReadFile">If a file was loaded before, it is again loaded (if value is true).</param>
		/// <returns>Returns a RChart.Chart object</returns>
		public Chart build(bool Clear, bool reReadFile)
		{
			// Clear empties the parameter store before anything else. SQL placeholders set with
			// setSQLParameter are kept.
			if (Clear) plcount = 0;
			if (reReadFile)
			{
				// The file is reloaded without clearing first, so its values overwrite same-named
				// entries while parameters set in code under other names remain.
				if (dataFile.Length > 0) 
					this.loadFromFile(dataFile, false);
			}
			// Only the exact text "NO" disables direct painting. buildChart still sets it back to
			// true when no CHART_WIDTH or CHART_HEIGHT is given.
			if (this.getParameter("PAINT_DIRECT","").CompareTo("NO") == 0)
				this.paintDirect = false;
			return this.buildChart();
		}

		/// <summary>
		/// Clear all params held in the ChartLoader. Use it whenever you want
		/// start from a clear point.
		/// </summary>
		public void clearParams()
		{
			// Only the count is reset. The later inserts overwrite the old entries from index 0.
			plcount = 0;
		}

		/// <summary>
		/// Read parameters from psFile. If Clear is true,
		/// clear all params before adding new ones.
		/// </summary>
		/// <param name="psFile"></param>
		/// <param name="Clear"></param>
		/// <param name="userpsw"></param>
		public void loadFromFile (string psFile, bool Clear, string userpsw)
		{
			// With Clear false, file values are merged into the existing parameters, and file
			// entries win on duplicate keys.
			if (Clear) plcount = 0;
			this.readFile (psFile, userpsw);
		}
		/// <summary>
		/// Read parameters from psFile. If Clear is true,
		/// clear all params before adding new ones.
		/// </summary>
		/// <param name="psFile"></param>
		/// <param name="Clear"></param>
		public void loadFromFile (string psFile, bool Clear)
		{
			if (Clear) plcount = 0;
			this.readFile (psFile, "");
		}
		
		/// <summary>
		/// Set the value a parameter. If the parameter already exists,
		/// its value is overwritten, otherwise a new parameter is added.
		/// </summary>
		/// <param name="param">Parameter name</param>
		/// <param name="value">Parameter value</param>
		public void setParameter (string param, string value)
		{
			// Unlike readFile, the name is stored exactly as given, without upper-casing.
			// buildChart asks for upper-case keys, so setParameter("title", ...) is never read.
			bool found=false;
			for (int i=0;i<plcount;i++)
				if (plParams[i].CompareTo(param) == 0)
				{
					plValues[i] = value;
					found = true;
				}
			if (!found)
			{
				plParams[plcount] = param;
				plValues[plcount] = value;
				plcount++;
			}
		}
		
	}
}
