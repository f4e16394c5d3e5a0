// Stand-in for LumenWorks' CsvReader (package LumenWorksCsvReader, not served here).
// Reads delimited text record by record: fields may be quoted ("" inside quotes is one quote, and a quoted
// field may hold the delimiter or a line break), unquoted fields are trimmed, empty lines are skipped and
// the first record is taken as the header when there is one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IEnumerable<string[]>, IDisposable
    {
        private const char Quote = '"';

        private readonly TextReader _reader;
        private readonly bool _hasHeaders;
        private readonly char _delimiter;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
            _hasHeaders = hasHeaders;
            _delimiter = delimiter;
        }

        public IEnumerator<string[]> GetEnumerator()
        {
            var headerSkipped = !_hasHeaders;
            string[] record;
            while ((record = ReadRecord()) != null)
            {
                if (!headerSkipped)
                {
                    headerSkipped = true;
                    continue;
                }

                yield return record;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Lines that begin with '#' are read here as ordinary records, while LumenWorks skips them
        /// as comments by default. Records whose field count differs from the first are returned as
        /// they are, where LumenWorks by default throws a MalformedCsvException.
        /// </summary>
        private string[] ReadRecord()
        {
            string line;
            do
            {
                line = _reader.ReadLine();
                if (line == null)
                {
                    return null;
                }
            }
            while (line.Trim().Length == 0);

            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            var inQuotes = false;
            var i = 0;
            while (true)
            {
                if (i == line.Length)
                {
                    if (inQuotes)
                    {
                        // Le champ entre guillemets continue sur la ligne suivante.
                        var next = _reader.ReadLine();
                        if (next == null)
                        {
                            // For an unclosed quote LumenWorks throws its MalformedCsvException;
                            // this stub throws InvalidDataException instead.
                            throw new InvalidDataException("Guillemet non fermé en fin de fichier.");
                        }

                        field.Append('\n');
                        line = next;
                        i = 0;
                        continue;
                    }

                    fields.Add(quoted ? field.ToString() : field.ToString().Trim());
                    return fields.ToArray();
                }

                var c = line[i++];
                if (inQuotes)
                {
                    if (c != Quote)
                    {
                        field.Append(c);
                    }
                    else if (i < line.Length && line[i] == Quote)
                    {
                        field.Append(Quote);
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else if (c == _delimiter)
                {
                    fields.Add(quoted ? field.ToString() : field.ToString().Trim());
                    field.Clear();
                    quoted = false;
                }
                else if (c == Quote && field.ToString().Trim().Length == 0)
                {
                    field.Clear();
                    quoted = inQuotes = true;
                }
                else if (!quoted)
                {
                    field.Append(c);
                }
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
