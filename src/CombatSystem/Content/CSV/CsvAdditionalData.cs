/*
 * Converts between the "label:value;label:value" cell text and AdditionalKeyValue pairs. Join
 * writes the same format that Parse reads.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;

namespace CombatSystem.Content.CSV
{
    /// Parses the "label:value;label:value" cell that CSV rows use for their additional key/values.
    public static class CsvAdditionalData
    {
        public static AdditionalKeyValue[] Parse(string cell)
        {
            if (string.IsNullOrWhiteSpace(cell)) return new AdditionalKeyValue[0];
            // Pieces without a colon are dropped, and only the first colon splits a pair, so
            // "a:1;junk;b:x:y" gives a = "1" and b = "x:y", both trimmed.
            return cell.Split(';').Where(pair => pair.Contains(':'))
                .Select(pair => new AdditionalKeyValue { label = pair.Substring(0, pair.IndexOf(':')).Trim(), value = pair.Substring(pair.IndexOf(':') + 1).Trim() })
                .ToArray();
        }

        public static string Join(IEnumerable<AdditionalKeyValue> datas)
        {
            return datas == null ? null : string.Join(";", datas.Select(data => $"{data.label}:{data.value}"));
        }
    }
}
