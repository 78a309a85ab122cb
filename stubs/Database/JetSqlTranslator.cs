// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: turns the Jet SQL the
// application writes into SQLite SQL and converts values between Jet's types and the way SQLite stores them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Translates Jet SQL into SQLite SQL and maps values between Jet's types and their storage:
    /// booleans are stored as -1/0 like Jet, dates as ISO text "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    internal static class JetSqlTranslator
    {
        /// <summary>Format in which dates are stored</summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Culture of Jet's #date# literals</summary>
        private static readonly CultureInfo UsCulture = CultureInfo.GetCultureInfo("en-US");

        /// <summary>Formats of stored dates</summary>
        private static readonly string[] IsoFormats = { DateFormat, "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd" };

        /// <summary>Text that Jet turns into a date where it meets a date</summary>
        private static readonly Regex DateText = new Regex(@"^\s*(\d{1,2}/\d{1,2}/\d{4}(\s+\d{1,2}:\d{2}(:\d{2})?(\s*[AaPp][Mm])?)?|\d{4}-\d{2}-\d{2}([ T]\d{2}:\d{2}(:\d{2}(\.\d+)?)?)?)\s*$", RegexOptions.Compiled);

        /// <summary>Day zero of Jet's times</summary>
        private static readonly DateTime DayZero = new DateTime(1899, 12, 30);

        /// <summary>Access column types by the .NET type Jet returns for them</summary>
        private static readonly Dictionary<string, Type> AccessTypes = new Dictionary<Type, string>
        {
            { typeof(int), "LONG INTEGER INT COUNTER AUTOINCREMENT" }, { typeof(short), "SHORT SMALLINT" }, { typeof(byte), "BYTE TINYINT" },
            { typeof(bool), "YESNO BIT LOGICAL BOOLEAN" }, { typeof(DateTime), "DATETIME DATE TIME TIMESTAMP" }, { typeof(double), "DOUBLE FLOAT NUMBER" },
            { typeof(float), "SINGLE REAL" }, { typeof(decimal), "CURRENCY MONEY DECIMAL NUMERIC" }, { typeof(byte[]), "BINARY VARBINARY LONGBINARY OLEOBJECT BLOB" },
            { typeof(string), "TEXT CHAR VARCHAR NVARCHAR NCHAR CHARACTER STRING ALPHANUMERIC MEMO LONGTEXT LONGCHAR NOTE NTEXT" }
        }.SelectMany(p => p.Value.Split(' ').Select(n => new { Name = n, Type = p.Key })).ToDictionary(p => p.Name, p => p.Type);

        /// <summary>Jet functions that SQLite knows under another name (the others are registered under their Jet name)</summary>
        private static readonly Dictionary<string, string> FunctionNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "UCASE", "UPPER" }, { "LCASE", "LOWER" }, { "LEN", "LENGTH" }, { "MID", "SUBSTR" }, { "LEFT", "JETLEFT" },
            { "RIGHT", "JETRIGHT" }, { "DATE", "JETDATE" }, { "FORMAT", "JETFORMAT" }
        };

        /// <summary>Result types of the Jet functions whose type does not follow their argument</summary>
        private static readonly Dictionary<string, Type> FunctionTypes = new Dictionary<Type, string>
        {
            { typeof(int), "COUNT CLNG LEN" }, { typeof(short), "CINT" }, { typeof(double), "CDBL" },
            { typeof(string), "CSTR FORMAT UCASE LCASE LEFT RIGHT MID TRIM LTRIM RTRIM" }, { typeof(DateTime), "DATEVALUE TIMEVALUE NOW DATE" }
        }.SelectMany(p => p.Value.Split(' ').Select(n => new { Name = n, Type = p.Key })).ToDictionary(p => p.Name, p => p.Type, StringComparer.OrdinalIgnoreCase);

        /// <summary>Kinds of the pieces of a statement</summary>
        private enum Kind
        {
            Word,
            Name,
            Text,
            Number,
            Parameter,
            Symbol
        }

        /// <summary>
        /// Registers the Jet functions that SQLite lacks, for every connection opened afterwards
        /// </summary>
        internal static void RegisterFunctions()
        {
            foreach (Type function in typeof(JetSqlTranslator).GetNestedTypes(BindingFlags.NonPublic).Where(t => t.IsDefined(typeof(SqliteFunctionAttribute), false)))
            {
                SqliteFunction.RegisterFunction(function);
            }
        }

        /// <summary>
        /// Translates a Jet command text
        /// </summary>
        /// <param name="jet">The Jet SQL</param>
        /// <param name="columnType">Gives the Jet type of a column from its table (or null) and name; null if unknown</param>
        /// <returns>The SQLite statement(s), whose ? markers become @p0, @p1... in order</returns>
        internal static Translation Translate(string jet, Func<string, string, Type> columnType)
        {
            Translation result = new Translation();
            StringBuilder sql = new StringBuilder();
            int parameter = 0;

            // A trigger stands for a data macro of the Access database: SQLite's own statement, its body kept whole
            if (Regex.IsMatch(jet ?? string.Empty, @"^\s*CREATE\s+TRIGGER\s", RegexOptions.IgnoreCase))
            {
                result.Sql = jet;
                result.ChangesSchema = true;
                return result;
            }

            foreach (List<Token> statement in Split(Tokenize(jet ?? string.Empty), 0, -1, ";").Where(s => s.Count > 0))
            {
                List<Token> tokens;
                if (statement[0].Is("CREATE") || statement[0].Is("ALTER") || statement[0].Is("DROP"))
                {
                    tokens = Ddl(statement);
                    result.ChangesSchema = true;
                }
                else
                {
                    if (statement[0].Is("SELECT") && result.ColumnTypes == null)
                    {
                        result.ColumnTypes = SelectTypes(statement, columnType);
                    }

                    tokens = Rewrite(statement, false);
                    foreach (int i in Enumerable.Range(1, Math.Max(0, tokens.Count - 2)).Where(i => tokens[i].Is("+")))
                    {
                        // Jet's + joins text, unless one side is a number
                        Type left = OperandType(tokens, i - 1, false, columnType), right = OperandType(tokens, i + 1, true, columnType);
                        if ((left == typeof(string) || right == typeof(string)) && (left ?? typeof(string)) == (right ?? typeof(string)))
                        {
                            tokens[i] = new Token(Kind.Symbol, "||");
                        }
                    }

                    Top(tokens);
                    if (tokens[0].Is("SELECT"))
                    {
                        NameColumns(tokens);
                    }
                    else if (tokens[0].Is("DELETE"))
                    {
                        tokens.RemoveRange(1, Math.Max(0, Find(tokens, 1, tokens.Count, "FROM") - 1));
                    }
                    else if (tokens[0].Is("UPDATE"))
                    {
                        tokens = Update(tokens);
                    }
                }

                foreach (Token token in tokens.Where(t => t.Kind == Kind.Parameter))
                {
                    token.Text = "@p" + parameter++;
                }

                sql.Append(Render(tokens)).Append(";\n");
            }

            result.Sql = sql.ToString();
            result.ParameterCount = parameter;
            return result;
        }

        /// <summary>
        /// Gives the .NET type Jet returns for a declared column type
        /// </summary>
        /// <param name="declared">Declared type, e.g. "TEXT(10)", "LONG", "YESNO"</param>
        /// <returns>The type; null when none is declared</returns>
        internal static Type DeclaredType(string declared)
        {
            Type type;
            string name = (declared ?? string.Empty).Trim().ToUpperInvariant().Split('(', ' ')[0];
            return name.Length == 0 ? null : AccessTypes.TryGetValue(name, out type) ? type : typeof(string);
        }

        /// <summary>
        /// Converts a parameter value to the way Jet's value is stored
        /// </summary>
        /// <param name="value">The value given</param>
        /// <param name="type">The parameter's type</param>
        /// <returns>The value to bind</returns>
        internal static object ToStorage(object value, DbType type)
        {
            DateTime date;
            bool truth;
            string text = value as string;

            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            else if (value is bool)
            {
                return (bool)value ? -1L : 0L;
            }
            else if (type == DbType.Boolean && TryParseBoolean(text, out truth))
            {
                return truth ? -1L : 0L;
            }
            else if (value is DateTime)
            {
                return FormatDate(type == DbType.Date ? ((DateTime)value).Date : (DateTime)value);
            }
            else if (text != null && (type == DbType.Date || type == DbType.DateTime || DateText.IsMatch(text)) && TryParseDate(text, false, out date))
            {
                return FormatDate(type == DbType.Date ? date.Date : date);
            }
            else if (value is decimal || value is float)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }

            return (value is char || value is Guid) ? value.ToString() : value;
        }

        /// <summary>
        /// Converts a stored value to a Jet type
        /// </summary>
        /// <param name="raw">The stored value</param>
        /// <param name="type">The Jet type, or null when unknown (integers are then Long)</param>
        /// <returns>The value as Jet gives it; a value that does not convert is returned as stored</returns>
        internal static object FromStorage(object raw, Type type)
        {
            DateTime date;

            if (raw == null || raw is DBNull)
            {
                return DBNull.Value;
            }
            else if (type == null || type == typeof(object))
            {
                return raw is long && (long)raw >= int.MinValue && (long)raw <= int.MaxValue ? (object)(int)(long)raw : raw;
            }
            else if (type.IsInstanceOfType(raw))
            {
                return raw;
            }
            else if (type == typeof(string))
            {
                return raw is DateTime ? FormatDate((DateTime)raw) : Convert.ToString(raw, CultureInfo.InvariantCulture);
            }
            else if (type == typeof(bool))
            {
                bool truth;
                return raw is string ? (TryParseBoolean((string)raw, out truth) ? (object)truth : raw) : Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0;
            }
            else if (type == typeof(DateTime))
            {
                return !(raw is string) ? DateTime.FromOADate(Convert.ToDouble(raw, CultureInfo.InvariantCulture)) : TryParseDate((string)raw, false, out date) ? (object)date : raw;
            }

            try
            {
                return Convert.ChangeType(raw is bool ? ((bool)raw ? -1 : 0) : raw, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return raw;
            }
        }

        /// <summary>
        /// Writes a date as it is stored
        /// </summary>
        /// <param name="date">The date</param>
        /// <returns>ISO text</returns>
        internal static string FormatDate(DateTime date)
        {
            return date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a date as stored, in the current culture, or in US form (first for #date# literals, as Jet does)</summary>
        private static bool TryParseDate(string text, bool usfirst, out DateTime date)
        {
            text = text.Trim();
            return DateTime.TryParseExact(text, IsoFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || (usfirst && DateTime.TryParse(text, UsCulture, DateTimeStyles.None, out date))
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, UsCulture, DateTimeStyles.None, out date);
        }

        /// <summary>Reads text Jet takes as a boolean: True/False, Yes/No, On/Off or a number (true if not zero)</summary>
        private static bool TryParseBoolean(string text, out bool truth)
        {
            double number;
            text = text?.Trim() ?? string.Empty;
            bool numeric = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            truth = numeric ? number != 0 : new[] { "True", "Yes", "On" }.Contains(text, StringComparer.OrdinalIgnoreCase);
            return numeric || truth || new[] { "False", "No", "Off" }.Contains(text, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Cuts statements into pieces; [table.column] gives two names, as Access names hold no period</summary>
        private static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();

            for (int i = 0, start = 0; i < sql.Length; start = i)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (string.CompareOrdinal(sql, i, "--", 0, 2) == 0)
                {
                    // A comment of a schema script, to the end of the line
                    i = sql.IndexOf('\n', i) < 0 ? sql.Length : sql.IndexOf('\n', i);
                }
                else if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    i += string.CompareOrdinal(sql, i, "@@", 0, 2) == 0 ? 2 : 1;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$'))
                    {
                        i++;
                    }

                    string word = sql.Substring(start, i - start);
                    tokens.Add((c == '@' && !word.StartsWith("@@", StringComparison.Ordinal)) ? new Token(Kind.Parameter, "?") : new Token(Kind.Word, word));
                }
                else if (c == '?')
                {
                    tokens.Add(new Token(Kind.Parameter, "?"));
                    i++;
                }
                else if (c == '[' || c == '`' || c == '#')
                {
                    int end = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                    end = end < 0 ? sql.Length : end;
                    string text = sql.Substring(i + 1, end - i - 1);
                    DateTime date;
                    if (c == '#')
                    {
                        tokens.Add(new Token(Kind.Text, TryParseDate(text, true, out date) ? FormatDate(date) : text));
                    }
                    else
                    {
                        tokens.AddRange(text.Split('.').SelectMany((n, k) => k == 0 ? new[] { new Token(Kind.Name, n) } : new[] { new Token(Kind.Symbol, "."), new Token(Kind.Name, n) }));
                    }

                    i = end + 1;
                }
                else if (c == '\'' || c == '"')
                {
                    StringBuilder text = new StringBuilder();
                    for (i++; i < sql.Length && (sql[i] != c || (i + 1 < sql.Length && sql[i + 1] == c)); i++)
                    {
                        text.Append(sql[i]);
                        i += sql[i] == c ? 1 : 0;
                    }

                    tokens.Add(new Token(Kind.Text, text.ToString()));
                    i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.' || ((sql[i] == '+' || sql[i] == '-') && char.ToUpperInvariant(sql[i - 1]) == 'E')))
                    {
                        i++;
                    }

                    tokens.Add(new Token(Kind.Number, sql.Substring(start, i - start)));
                }
                else
                {
                    string pair = i + 1 < sql.Length ? sql.Substring(i, 2) : string.Empty;
                    i += new[] { "<>", "<=", ">=", "!=", "||" }.Contains(pair) ? 2 : 1;
                    tokens.Add(new Token(Kind.Symbol, sql.Substring(start, i - start)));
                }
            }

            return tokens;
        }

        /// <summary>
        /// Replaces Jet's words, literals and operators: DISTINCTROW, Yes/No/True/False (-1/0), function names, @@IDENTITY,
        /// &amp;, Like wildcards * and ?, date text; INDEX and DEFAULT as names outside schema statements
        /// </summary>
        private static List<Token> Rewrite(List<Token> tokens, bool ddl)
        {
            List<Token> result = new List<Token>();
            string function;
            DateTime date;

            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                bool call = i + 1 < tokens.Count && tokens[i + 1].Is("(");
                bool member = (i > 0 && tokens[i - 1].Is(".")) || (i + 1 < tokens.Count && tokens[i + 1].Is("."));
                bool like = i > 0 && tokens[i - 1].Is("LIKE");
                string word = token.Kind == Kind.Word ? token.Text.ToUpperInvariant() : null;

                if (word == "DISTINCTROW")
                {
                    continue;
                }
                else if (!call && !member && (word == "YES" || word == "TRUE" || word == "NO" || word == "FALSE"))
                {
                    token = new Token(Kind.Number, (word == "YES" || word == "TRUE") ? "-1" : "0");
                }
                else if (call && FunctionNames.TryGetValue(token.Text, out function))
                {
                    token = new Token(Kind.Word, function);
                }
                else if (!call && !ddl && (word == "INDEX" || word == "DEFAULT"))
                {
                    token = new Token(Kind.Name, token.Text);
                }
                else if (word == "@@IDENTITY" || token.Is("&"))
                {
                    token = token.Is("&") ? new Token(Kind.Symbol, "||") : new Token(Kind.Word, "last_insert_rowid()");
                }
                else if (token.Kind == Kind.Text && like)
                {
                    token = new Token(Kind.Text, token.Text.Replace('*', '%').Replace('?', '_'));
                }
                else if (token.Kind == Kind.Text && DateText.IsMatch(token.Text) && TryParseDate(token.Text, false, out date))
                {
                    token = new Token(Kind.Text, FormatDate(date));
                }

                result.Add(token);
            }

            return result;
        }

        /// <summary>Gives the Jet type of the operand of + at i (after the + if forward): literal, column or function; null if unknown</summary>
        private static Type OperandType(List<Token> tokens, int i, bool forward, Func<string, string, Type> columnType)
        {
            Token token = tokens[i];
            Type type;

            if (!token.IsIdentifier)
            {
                return token.Kind == Kind.Text ? typeof(string) : token.Kind == Kind.Number ? typeof(double) : null;
            }
            else if (forward && i + 1 < tokens.Count && tokens[i + 1].Is("("))
            {
                return FunctionTypes.TryGetValue(token.Text, out type) ? type : null;
            }
            else if (forward && i + 2 < tokens.Count && tokens[i + 1].Is("."))
            {
                return columnType(token.Text, tokens[i + 2].Text);
            }

            return columnType(!forward && i >= 2 && tokens[i - 1].Is(".") ? tokens[i - 2].Text : null, token.Text);
        }

        /// <summary>Turns SELECT [DISTINCT] TOP n into LIMIT n at the end of that SELECT</summary>
        private static void Top(List<Token> tokens)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                int j = i + ((i + 1 < tokens.Count && (tokens[i + 1].Is("DISTINCT") || tokens[i + 1].Is("ALL"))) ? 2 : 1);
                if (tokens[i].Is("SELECT") && j + 2 < tokens.Count && tokens[j].Is("TOP") && tokens[j + 1].Kind == Kind.Number && !tokens[j + 2].Is("PERCENT"))
                {
                    Token count = tokens[j + 1];
                    tokens.RemoveRange(j, 2);
                    tokens.InsertRange(Close(tokens, j - 1, false), new[] { new Token(Kind.Word, "LIMIT"), count });
                }
            }
        }

        /// <summary>
        /// Rewrites an UPDATE: SET targets lose their table, and UPDATE a INNER JOIN b ON c SET ... (or UPDATE a, b SET ...)
        /// becomes UPDATE a SET ... FROM b WHERE c
        /// </summary>
        private static List<Token> Update(List<Token> tokens)
        {
            int set = Find(tokens, 1, tokens.Count, "SET");
            int where = Find(tokens, set + 1, tokens.Count, "WHERE");
            where = where < 0 ? tokens.Count : where;
            List<Token> source = tokens.GetRange(1, set - 1);
            List<List<Token>> assignments = Split(tokens, set + 1, where, ",");
            List<List<Token>> tables = new List<List<Token>>();
            List<List<Token>> conditions = new List<List<Token>>();
            string target = null;

            foreach (List<Token> assignment in assignments)
            {
                int equals = Find(assignment, 0, assignment.Count, "=");
                if (equals >= 3 && assignment[equals - 2].Is("."))
                {
                    target = target ?? assignment[equals - 3].Text;
                    assignment.RemoveRange(0, equals - 1);
                }
            }

            if (source.Any(t => t.Is("JOIN") || t.Is(",")))
            {
                Join(source, tables, conditions);
            }
            else
            {
                tables.Add(source);
            }

            int updated = Math.Max(0, tables.FindIndex(t => t.Any(n => n.IsIdentifier && string.Equals(n.Text, target, StringComparison.OrdinalIgnoreCase))));
            List<Token> result = new List<Token> { tokens[0] };
            result.AddRange(tables[updated]);
            result.Add(new Token(Kind.Word, "SET"));
            result.AddRange(Joined(assignments, ","));
            tables.RemoveAt(updated);
            if (tables.Count > 0)
            {
                result.Add(new Token(Kind.Word, "FROM"));
                result.AddRange(Joined(tables, ","));
            }

            if (where < tokens.Count)
            {
                conditions.Add(tokens.GetRange(where + 1, tokens.Count - where - 1));
            }

            if (conditions.Count > 0)
            {
                result.Add(new Token(Kind.Word, "WHERE"));
                result.AddRange(Joined(conditions.Select(c => new[] { new Token(Kind.Symbol, "(") }.Concat(c).Concat(new[] { new Token(Kind.Symbol, ")") }).ToList()), "AND"));
            }

            return result;
        }

        /// <summary>Takes apart a chain of joins, parenthesised or comma separated, into its tables and ON conditions</summary>
        private static void Join(List<Token> source, List<List<Token>> tables, List<List<Token>> conditions)
        {
            Func<Token, bool> joining = t => new[] { "INNER", "LEFT", "RIGHT", "OUTER", "JOIN", "," }.Any(t.Is);

            for (int i = 0; i < source.Count;)
            {
                List<Token> part = new List<Token>();
                if (joining(source[i]) || source[i].Is("(") || source[i].Is(")"))
                {
                    i++;
                    continue;
                }
                else if (source[i].Is("ON"))
                {
                    i++;
                    for (int depth = 0; i < source.Count && !(depth == 0 && (joining(source[i]) || source[i].Is(")"))); i++)
                    {
                        depth += source[i].Is("(") ? 1 : source[i].Is(")") ? -1 : 0;
                        part.Add(source[i]);
                    }

                    conditions.Add(part);
                }
                else
                {
                    for (; i < source.Count && !(joining(source[i]) || source[i].Is("(") || source[i].Is(")") || source[i].Is("ON")); i++)
                    {
                        part.Add(source[i]);
                    }

                    tables.Add(part);
                }
            }
        }

        /// <summary>
        /// Translates CREATE TABLE (Access column types; a COUNTER takes the key and other keys become UNIQUE),
        /// CREATE [UNIQUE] INDEX and DROP INDEX (index names are per table in Jet, per file in SQLite)
        /// </summary>
        private static List<Token> Ddl(List<Token> tokens)
        {
            List<Token> result = new List<Token>();
            int index = Find(tokens, 1, tokens.Count, "INDEX");
            int on = Find(tokens, 1, tokens.Count, "ON");

            if (tokens[0].Is("CREATE") && tokens.Count > 3 && tokens[1].Is("TABLE"))
            {
                int open = Find(tokens, 0, tokens.Count, "(");
                int close = Close(tokens, open, true);
                List<List<Token>> definitions = Split(tokens, open + 1, close, ",");
                bool counter = definitions.Any(d => d.Count > 1 && IsCounter(d[1]));
                result.AddRange(tokens.GetRange(0, open + 1));
                result.AddRange(Joined(definitions.Select(d => new[] { "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK" }.Any(d[0].Is) ? (counter ? PrimaryToUnique(d) : d) : Column(d, counter)), ","));
                result.AddRange(tokens.GetRange(close, tokens.Count - close));
            }
            else if (index > 0 && on > index)
            {
                int close = Close(tokens, on + 2, true);
                result.Add(tokens[0]);
                if (tokens[0].Is("CREATE") && (tokens[1].Is("UNIQUE") || tokens.Skip(close).Any(t => t.Is("PRIMARY"))))
                {
                    result.Add(new Token(Kind.Word, "UNIQUE"));
                }

                result.Add(new Token(Kind.Word, "INDEX"));
                result.Add(new Token(Kind.Name, tokens[on + 1].Text + "_" + tokens[index + 1].Text));
                result.AddRange(tokens[0].Is("CREATE") ? tokens.GetRange(on, Math.Min(close + 1, tokens.Count) - on) : new List<Token>());
            }
            else
            {
                result = Rewrite(tokens, true);
            }

            return result;
        }

        /// <summary>
        /// Translates a column definition: text compares without case, as in Jet (MEMO is declared LONGTEXT, its Access
        /// synonym, to be stored as text); a COUNTER becomes the rowid alias, so that @@IDENTITY gives it back; a Yes/No is never Null
        /// </summary>
        private static List<Token> Column(List<Token> definition, bool counter)
        {
            List<Token> result = new List<Token> { new Token(Kind.Name, definition[0].Text) };
            string type = definition.Count > 1 ? definition[1].Text.ToUpperInvariant() : string.Empty;
            bool autonumber = definition.Count > 1 && IsCounter(definition[1]);
            int rest = (definition.Count > 2 && definition[2].Is("(")) ? Close(definition, 2, true) + 1 : Math.Min(2, definition.Count);

            if (autonumber)
            {
                result.Add(new Token(Kind.Word, "INTEGER PRIMARY KEY AUTOINCREMENT"));
            }
            else if (DeclaredType(type) == typeof(string))
            {
                bool memo = new[] { "MEMO", "LONGTEXT", "LONGCHAR", "NOTE", "NTEXT" }.Contains(type);
                result.Add(new Token(Kind.Word, memo ? "LONGTEXT" : "TEXT"));
                result.AddRange(memo ? new List<Token>() : definition.GetRange(2, rest - 2));
                result.Add(new Token(Kind.Word, "COLLATE NOCASE"));
            }
            else
            {
                result.AddRange(definition.GetRange(1, rest - 1));
            }

            List<Token> constraints = Rewrite(definition.GetRange(rest, definition.Count - rest), true);
            int with = Find(constraints, 0, constraints.Count, "WITH");
            if (with >= 0 && with + 1 < constraints.Count && constraints[with + 1].Text.StartsWith("COMP", StringComparison.OrdinalIgnoreCase))
            {
                constraints.RemoveRange(with, 2);
            }

            constraints = counter ? PrimaryToUnique(constraints) : constraints;
            constraints.RemoveAll(t => autonumber && t.Is("UNIQUE"));
            result.AddRange(constraints);
            if (DeclaredType(type) == typeof(bool))
            {
                // Jet's Yes/No is never Null: a Null written becomes the default, No unless the column names one
                result.Add(new Token(Kind.Word, "NOT NULL ON CONFLICT REPLACE"));
                if (Find(constraints, 0, constraints.Count, "DEFAULT") < 0)
                {
                    result.Add(new Token(Kind.Word, "DEFAULT 0"));
                }
            }

            return result;
        }

        /// <summary>Tells whether a type is Jet's autonumber</summary>
        private static bool IsCounter(Token type)
        {
            return type.Is("COUNTER") || type.Is("AUTOINCREMENT") || type.Is("IDENTITY");
        }

        /// <summary>Turns PRIMARY KEY into UNIQUE, where a COUNTER holds the key</summary>
        private static List<Token> PrimaryToUnique(List<Token> tokens)
        {
            List<Token> result = new List<Token>(tokens);
            int primary = result.FindIndex(t => t.Is("PRIMARY"));
            if (primary >= 0 && primary + 1 < result.Count && result[primary + 1].Is("KEY"))
            {
                result[primary] = new Token(Kind.Word, "UNIQUE");
                result.RemoveAt(primary + 1);
            }

            return result;
        }

        /// <summary>
        /// Works out the Jet types of a select list's expressions: COUNT and CLng give a Long, Format text, SUM/MIN/MAX/FIRST
        /// of a column the column's type, IIF the type of its first choice...; null for a list with a *
        /// </summary>
        private static Type[] SelectTypes(List<Token> tokens, Func<string, string, Type> columnType)
        {
            int start = 1;
            while (start < tokens.Count && (tokens[start].Is("DISTINCT") || tokens[start].Is("DISTINCTROW") || tokens[start].Is("ALL")))
            {
                start++;
            }

            start += (start + 1 < tokens.Count && tokens[start].Is("TOP") && tokens[start + 1].Kind == Kind.Number) ? 2 : 0;
            int from = Find(tokens, start, tokens.Count, "FROM");
            List<List<Token>> items = Split(tokens, start, from < 0 ? tokens.Count : from, ",");
            Type[] types = new Type[items.Count];

            for (int i = 0; i < items.Count; i++)
            {
                List<Token> item = items[i];
                int n = item.Count;
                bool alias = n > 1 && item[n - 1].IsIdentifier && (item[n - 2].Is("AS") || item[n - 2].Is(")") || item[n - 2].IsIdentifier);
                item = alias ? item.GetRange(0, n - (item[n - 2].Is("AS") ? 2 : 1)) : item;
                if (Find(item, 0, item.Count, "*") >= 0)
                {
                    return null;
                }

                types[i] = ExpressionType(item, columnType);
            }

            return types;
        }

        /// <summary>
        /// Names the result columns given as table.column the way Jet does: by the column's name, or by table.column
        /// when columns of two tables share that name (SQLite would name some "column:1" after a nested join)
        /// </summary>
        private static void NameColumns(List<Token> tokens)
        {
            int start = 1;
            while (start < tokens.Count && (tokens[start].Is("DISTINCT") || tokens[start].Is("ALL")))
            {
                start++;
            }

            int from = Find(tokens, start, tokens.Count, "FROM");
            List<int> ends = new List<int>();
            for (int i = start, depth = 0; i <= (from < 0 ? tokens.Count : from); i++)
            {
                if (i == (from < 0 ? tokens.Count : from) || (depth == 0 && tokens[i].Is(",")))
                {
                    ends.Add(i);
                }
                else if (tokens[i].Is("("))
                {
                    depth++;
                }
                else if (tokens[i].Is(")"))
                {
                    depth--;
                }
            }

            List<int> qualified = ends.Where((end, n) => end - (n == 0 ? start : ends[n - 1] + 1) == 3 && tokens[end - 2].Is(".") && tokens[end - 1].IsIdentifier && tokens[end - 3].IsIdentifier).ToList();
            List<string> names = qualified.Select(end => qualified.Any(e => string.Equals(tokens[e - 1].Text, tokens[end - 1].Text, StringComparison.OrdinalIgnoreCase) && !string.Equals(tokens[e - 3].Text, tokens[end - 3].Text, StringComparison.OrdinalIgnoreCase))
                ? tokens[end - 3].Text + "." + tokens[end - 1].Text : tokens[end - 1].Text).ToList();
            for (int n = qualified.Count - 1; n >= 0; n--)
            {
                tokens.InsertRange(qualified[n], new[] { new Token(Kind.Word, "AS"), new Token(Kind.Name, names[n]) });
            }
        }

        /// <summary>Works out the Jet type of an expression: a column, text, @@IDENTITY, IIF, or a function Jet types; else null</summary>
        private static Type ExpressionType(List<Token> item, Func<string, string, Type> columnType)
        {
            Type type;

            if (item.Count == 1 || (item.Count == 3 && item[1].Is(".")))
            {
                return item[0].Is("@@IDENTITY") ? typeof(int) : item[0].Kind == Kind.Text ? typeof(string)
                    : !item[0].IsIdentifier ? null : item.Count == 1 ? columnType(null, item[0].Text) : columnType(item[0].Text, item[2].Text);
            }
            else if (item.Count < 3 || item[0].Kind != Kind.Word || !item[1].Is("(") || Close(item, 1, true) != item.Count - 1)
            {
                return null;
            }
            else if (FunctionTypes.TryGetValue(item[0].Text, out type))
            {
                return type;
            }

            string function = item[0].Text.ToUpperInvariant();
            List<List<Token>> arguments = Split(item, 2, item.Count - 1, ",");
            if (function == "IIF" && arguments.Count == 3)
            {
                return ExpressionType(arguments[1], columnType) ?? ExpressionType(arguments[2], columnType);
            }

            type = new[] { "SUM", "AVG", "MIN", "MAX", "FIRST", "NZ" }.Contains(function) ? ExpressionType(arguments[0], columnType) : null;
            if (type != null && (function == "AVG" || (function == "SUM" && type == typeof(float))))
            {
                return typeof(double);
            }

            return (function == "SUM" && (type == typeof(short) || type == typeof(byte) || type == typeof(bool))) ? typeof(int) : type;
        }

        /// <summary>Finds the first of some words or symbols outside parentheses between from and to; -1 if none</summary>
        private static int Find(List<Token> tokens, int from, int to, params string[] words)
        {
            for (int i = Math.Max(0, from), depth = 0; i < to; i++)
            {
                if (depth == 0 && words.Any(tokens[i].Is))
                {
                    return i;
                }

                depth += tokens[i].Is("(") ? 1 : tokens[i].Is(")") ? -1 : 0;
            }

            return -1;
        }

        /// <summary>Finds the parenthesis closing the one at from (open), or the one around from (not open); else the end</summary>
        private static int Close(List<Token> tokens, int from, bool open)
        {
            for (int i = from, depth = open ? 0 : 1; i < tokens.Count; i++)
            {
                depth += tokens[i].Is("(") ? 1 : tokens[i].Is(")") ? -1 : 0;
                if (depth == 0)
                {
                    return i;
                }
            }

            return tokens.Count;
        }

        /// <summary>Splits the tokens between from and to (-1: the end) at a separator outside parentheses</summary>
        private static List<List<Token>> Split(List<Token> tokens, int from, int to, string separator)
        {
            List<List<Token>> parts = new List<List<Token>> { new List<Token>() };
            for (int i = from, depth = 0; i < (to < 0 ? tokens.Count : to); i++)
            {
                depth += tokens[i].Is("(") ? 1 : tokens[i].Is(")") ? -1 : 0;
                if (depth == 0 && tokens[i].Is(separator))
                {
                    parts.Add(new List<Token>());
                }
                else
                {
                    parts[parts.Count - 1].Add(tokens[i]);
                }
            }

            return parts;
        }

        /// <summary>Joins parts with a separator</summary>
        private static List<Token> Joined(IEnumerable<List<Token>> parts, string separator)
        {
            List<Token> result = new List<Token>();
            foreach (List<Token> part in parts)
            {
                if (result.Count > 0)
                {
                    result.Add(new Token(separator == "," ? Kind.Symbol : Kind.Word, separator));
                }

                result.AddRange(part);
            }

            return result;
        }

        /// <summary>Writes a statement out</summary>
        private static string Render(List<Token> tokens)
        {
            StringBuilder sql = new StringBuilder();
            Token previous = null;

            foreach (Token token in tokens)
            {
                if (previous != null && !previous.Is("(") && !previous.Is(".") && !token.Is(")") && !token.Is(",") && !token.Is(".") && !(token.Is("(") && previous.IsIdentifier))
                {
                    sql.Append(' ');
                }

                sql.Append(token.Kind == Kind.Name ? "[" + token.Text + "]" : token.Kind == Kind.Text ? "'" + token.Text.Replace("'", "''") + "'" : token.Text);
                previous = token;
            }

            return sql.ToString();
        }

        /// <summary>Gives a VB format of Jet's Format() (yyyy, mm month, nn minute, hh, AM/PM, Short Date...) as a .NET format</summary>
        private static string NetFormat(string format)
        {
            string[] named = { "General Date", "G", "Long Date", "D", "Short Date", "d", "Long Time", "T", "Short Time", "HH:mm" };
            bool ampm = format.IndexOf("AM/PM", StringComparison.OrdinalIgnoreCase) >= 0;
            StringBuilder result = new StringBuilder();
            char last = ' ';

            for (int i = 0, run = 1; i < format.Length; i += run, run = 1)
            {
                char c = char.ToLowerInvariant(format[i]);
                while (i + run < format.Length && char.ToLowerInvariant(format[i + run]) == c)
                {
                    run++;
                }

                if (string.Compare(format, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result.Append("tt");
                    run = 5;
                }
                else
                {
                    result.Append(c == 'm' ? (last == 'h' ? 'm' : 'M') : c == 'n' ? 'm' : c == 'h' ? (ampm ? 'h' : 'H') : "yds".IndexOf(c) >= 0 ? c : format[i], run);
                }

                last = char.IsLetter(c) ? c : last;
            }

            int name = Array.FindIndex(named, n => string.Equals(n, format, StringComparison.OrdinalIgnoreCase));
            return name >= 0 && name % 2 == 0 ? named[name + 1] : result.ToString();
        }

        /// <summary>
        /// A translated command
        /// </summary>
        internal sealed class Translation
        {
            /// <summary>Gets or sets the SQLite SQL</summary>
            public string Sql { get; set; }

            /// <summary>Gets or sets the number of parameter markers</summary>
            public int ParameterCount { get; set; }

            /// <summary>Gets or sets the Jet types of the select list's expressions (null where the declared type applies)</summary>
            public Type[] ColumnTypes { get; set; }

            /// <summary>Gets or sets a value indicating whether the command changes the schema</summary>
            public bool ChangesSchema { get; set; }
        }

        /// <summary>
        /// A piece of a statement: its kind, and its text (unquoted for names and literals)
        /// </summary>
        private sealed class Token
        {
            /// <summary>Creates a piece</summary>
            public Token(Kind kind, string text)
            {
                Kind = kind;
                Text = text;
            }

            /// <summary>Gets the kind</summary>
            public Kind Kind { get; }

            /// <summary>Gets or sets the text</summary>
            public string Text { get; set; }

            /// <summary>Gets a value indicating whether the piece names something</summary>
            public bool IsIdentifier => Kind == Kind.Word || Kind == Kind.Name;

            /// <summary>Tells whether the piece is a given word or symbol</summary>
            public bool Is(string text) => (Kind == Kind.Word || Kind == Kind.Symbol) && string.Equals(Text, text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Jet's Now(): the local date and time</summary>
        [SqliteFunction(Name = "NOW", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class NowFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => FormatDate(DateTime.Now);
        }

        /// <summary>Jet's Date(): today</summary>
        [SqliteFunction(Name = "JETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class DateFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => FormatDate(DateTime.Today);
        }

        /// <summary>Jet's DateValue(): the date part of a date or of date text</summary>
        [SqliteFunction(Name = "DATEVALUE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class DateValueFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => FromStorage(args[0], typeof(DateTime)) is DateTime date ? FormatDate(date.Date) : null;
        }

        /// <summary>Jet's TimeValue(): the time part of a date or of time text, on Jet's day zero</summary>
        [SqliteFunction(Name = "TIMEVALUE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class TimeValueFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => FromStorage(args[0], typeof(DateTime)) is DateTime date ? FormatDate(DayZero + date.TimeOfDay) : null;
        }

        /// <summary>Jet's Format(value, format) of dates and numbers</summary>
        [SqliteFunction(Name = "JETFORMAT", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class FormatFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime date;
                string format = Convert.ToString(args[1], CultureInfo.InvariantCulture);
                return args[0] is DBNull ? null
                    : !(args[0] is string) ? Convert.ToDouble(args[0], CultureInfo.InvariantCulture).ToString(format, CultureInfo.CurrentCulture)
                    : TryParseDate((string)args[0], false, out date) ? date.ToString(NetFormat(format), CultureInfo.CurrentCulture) : args[0];
            }
        }

        /// <summary>Jet's CLng(): rounds half to even into a Long</summary>
        [SqliteFunction(Name = "CLNG", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class CLngFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? null : (object)(long)Convert.ToInt32(FromStorage(args[0], typeof(double)), CultureInfo.InvariantCulture);
        }

        /// <summary>Jet's CInt(): rounds half to even into an Integer</summary>
        [SqliteFunction(Name = "CINT", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class CIntFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? null : (object)(long)Convert.ToInt16(FromStorage(args[0], typeof(double)), CultureInfo.InvariantCulture);
        }

        /// <summary>Jet's CDbl()</summary>
        [SqliteFunction(Name = "CDBL", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class CDblFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? null : FromStorage(args[0], typeof(double));
        }

        /// <summary>Jet's CStr()</summary>
        [SqliteFunction(Name = "CSTR", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class CStrFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? null : FromStorage(args[0], typeof(string));
        }

        /// <summary>Jet's Nz(value[, instead]): in a query a zero-length string, or the second argument, instead of Null</summary>
        [SqliteFunction(Name = "NZ", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class NzFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => !(args[0] is DBNull) ? args[0] : args.Length > 1 ? args[1] : string.Empty;
        }

        /// <summary>Jet's Left(text, length)</summary>
        [SqliteFunction(Name = "JETLEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class LeftFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? null : new string(Convert.ToString(args[0], CultureInfo.InvariantCulture).Take(Convert.ToInt32(args[1], CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>Jet's Right(text, length)</summary>
        [SqliteFunction(Name = "JETRIGHT", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class RightFunction : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? null : new string(Convert.ToString(args[0], CultureInfo.InvariantCulture).Reverse().Take(Convert.ToInt32(args[1], CultureInfo.InvariantCulture)).Reverse().ToArray());
        }

        /// <summary>Jet's First(): the value of the group's first row</summary>
        [SqliteFunction(Name = "FIRST", Arguments = 1, FuncType = FunctionType.Aggregate)]
        private sealed class FirstFunction : SqliteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData) => contextData = stepNumber == 1 ? args[0] : contextData;

            public override object Final(object contextData) => contextData is DBNull ? null : contextData;
        }
    }
}
