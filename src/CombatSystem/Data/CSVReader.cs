/*
 * Turns delimited text into objects by reflection. The first line gives the column names, and each
 * later non-blank line becomes a new T0 whose public properties are filled from the column with
 * the same name. Values are converted by property type: strings as they are, int and float arrays
 * from comma or semicolon lists, enums by number or name, floats with en-US culture, and anything
 * else through Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;


namespace CombatSystem.Data
{
    public class CSVReader<T>
    {
        public IEnumerable<T0> ReadCSV<T0>(string rawData, char splitCharacter = ',') where T0 : class, new()
        {
            // Null, empty or whitespace-only input throws rather than returning an empty sequence.
            if (string.IsNullOrEmpty(rawData) || string.IsNullOrWhiteSpace(rawData))
            {
                throw new Exception("Raw data is empty");
            }
            // Splitting on '\r' and '\n' separately leaves an empty string between the two halves
            // of each CRLF pair; the loop skips those entries.
            string[] lines = ParseLines(rawData);

            if (lines.Length == 0)
            {
                throw new Exception("Raw data is in wrong format");
            }
            // The first line must be the header row.
            string[] fieldNames = ParseFields(lines[0], splitCharacter);

            // One slot per line after the header; slots for skipped blank lines stay null and are
            // dropped at the end.
            T0[] parseObjects = new T0[lines.Length - 1];

            Type type = typeof(T0);
            // Public properties are filled; a property with no setter makes SetValue throw.
            PropertyInfo[] properties = type.GetProperties();

            // A fixed en-US culture makes '.' the decimal separator whatever the device locale, so
            // '1.5' parses as 1.5.
            System.Globalization.CultureInfo cul = new System.Globalization.CultureInfo("en-US");

            for (int i = 1; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]) || string.IsNullOrWhiteSpace(lines[i]))
                {
                    continue;
                }
                // There is no quote handling. With the default ',' separator, array cells must use
                // ';' between items, for example '1;2;3', because a comma would start a new
                // column.
                string[] values = lines[i].Split(splitCharacter);

                if (lines[i].Length == 0 || values.Length == 0)
                {
                    continue;
                }
                T0 newObject;
                parseObjects[i - 1] = newObject = new T0();
                T0 parsed = newObject;
                foreach (PropertyInfo prop in properties)
                {
                    // A property with no matching header gets null and is handled like an empty
                    // cell.
                    string value = GetValueByFieldName(prop.Name, fieldNames, values);

                    // Empty or missing cells set null; for a value-type property such as int,
                    // reflection stores the type's default, so the property ends up 0.
                    if (string.IsNullOrEmpty(value))
                    {
                        type.GetProperty(prop.Name).SetValue(parsed, null);

                    }
                    else if (prop.PropertyType == typeof(string))
                    {
                        type.GetProperty(prop.Name).SetValue(parsed, value);
                    }
                    else if (prop.PropertyType == typeof(int[]))
                    {
                        type.GetProperty(prop.Name).SetValue(parsed, ParseIntsValueFrom(value));
                    }
                    else if (prop.PropertyType == typeof(float[]))
                    {
                        type.GetProperty(prop.Name).SetValue(parsed, ParseFloatsValueFrom(value));
                    }
                    else if (prop.PropertyType.IsEnum)
                    {
                        // A numeric cell is read as the enum's underlying value, so '2' gives the
                        // member whose value is 2. Otherwise the cell is matched to a member name,
                        // case-sensitively. If neither works, the property keeps its default.
                        if (int.TryParse(value, out int outputValue))
                        {
                            type.GetProperty(prop.Name).SetValue(parsed, Enum.ToObject(prop.PropertyType, outputValue));
                        }
                        else if (Enum.TryParse(prop.PropertyType, value, out object res))
                        {
                            type.GetProperty(prop.Name).SetValue(parsed, Enum.ToObject(prop.PropertyType, res));
                        }
                    }
                    else if (prop.PropertyType == typeof(float))
                    {
                        // float.Parse throws on bad text, which aborts the whole read.
                        float outputValue = float.Parse(value, cul);
                        type.GetProperty(prop.Name).SetValue(parsed, outputValue);
                    }
                    else
                    {
                        // Convert.ChangeType uses the current culture and throws on text it cannot
                        // convert, for example 'abc' in an int column.
                        object outputValue = Convert.ChangeType(value, prop.PropertyType);

                        type.GetProperty(prop.Name).SetValue(parsed, outputValue, null);
                    }

                }
            }
            // Every row has already been parsed by this point; only the null filter over the array
            // is evaluated lazily.
            return parseObjects.Where(o => o != null);
        }

        /// <summary>
        /// Header names are matched exactly and case-sensitively, and the first match wins. A row
        /// needs a cell at each matched header's position, otherwise values[i] throws.
        /// </summary>
        protected string GetValueByFieldName(string fieldName, string[] allFieldNames, string[] values)
        {

            for (int i = 0; i < allFieldNames.Length; i++)
            {
                if (allFieldNames[i].Equals(fieldName))
                {
                    // The pattern is the literal four characters backslash, r, backslash, n, not a
                    // real line break, so only escaped sequences written into cells are removed.
                    return values[i].Replace("\\r\\n", "");
                }
            }
            return null;
        }

        protected string[] ParseFields(string fieldRow, char splitCharacter = ',')
        {
            // Strips the literal text backslash-r from header names, not a carriage return.
            return fieldRow.Split(splitCharacter).Select(field => field.Replace("\\r", "")).ToArray();
        }

        protected string[] ParseLines(string rawData)
        {
            return rawData.Split('\r', '\n');
        }

        protected int[] ParseIntsValueFrom(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new int[0];
            }
            else
            {
                // Items may be separated by ',' or ';'. int.Parse throws on any non-integer piece,
                // including the empty piece a trailing separator leaves, so '1;2;' fails.
                return value.Split(',', ';').Select(int.Parse).ToArray();
            }
        }

        protected float[] ParseFloatsValueFrom(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new float[0];
            }
            else
            {
                // Follows the same rule as the int arrays, parsed with en-US culture: '0.5;1.25'
                // gives [0.5, 1.25].
                return value.Split(',', ';').Select(v => float.Parse(v, System.Globalization.CultureInfo.GetCultureInfo("en-US"))).ToArray();
            }
        }
    }
}
