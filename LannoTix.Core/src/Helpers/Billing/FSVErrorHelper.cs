/*
 * Turns a 16-bit return code from the SESAM-Vitale services into an ErrorCode. Ranged codes are
 * tested in a fixed order, and for each range an index is pulled from the code and put into a
 * French message. Any code that matches no range is looked up in a semicolon-separated CSV
 * embedded in the assembly. That CSV is parsed on first use and kept in a static field, and codes
 * missing from it get a generic "unknown" entry.
 */
using LumenWorks.Framework.IO.Csv;
using LannoTix.Core.Models.Billing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LannoTix.Core.Helpers.Billing
{
    internal class FSVErrorHelper
    {
        private static IReadOnlyList<ErrorCode> _errorCodes;

        public static ErrorCode GetError(ushort res)
        {
            // Zero is the only success code and is answered without any table lookup.
            if (res == 0)
            {
                return new ErrorCode(res, "Ok", "Ok");
            }

            if (0x9000 <= res && res <= 0x9FFF)
            {
                // 0x4000 + 0x5000 equals 0x9000, so the index is the offset into the range; for
                // example 0x9005 gives 5.
                var index = res - 0x4000 - 0x5000;

                return new ErrorCode(res,
                    $"Le format du {index}ème champ de l'ensemble des groupes mémoire fournis en entrée est invalide.",
                    index);
            }

            // The lower bound is exclusive, so 0xA000 itself skips this branch and ends in the CSV
            // lookup. The index is the low 11 bits: 0xA00C gives 12.
            if (0xA000 < res && res <= 0xA7FF)
            {
                var index = (res & 0x7FF);

                return new ErrorCode(res,
                    $"L'identifiant du {index}ème groupe dans la zone de mémoire présentée en entrée n'est pas géré par la fonction.",
                    index);
            }
            if (0xA800 <= res && res <= 0xAFFF)
            {
                // Offset from 0xA800, so 0xA803 gives 3.
                var index = res - 0xA800;

                return new ErrorCode(res,
                    $"Nombre de champs incorrect dans le {index}ème groupe de la zone de mémoire présentée en entrée.", index);
            }

            if (0xB000 < res && res <= 0xBFFF)
            {
                // The index is the low 12 bits, so 0xB123 gives 0x123 (291). 0xB000 is excluded
                // and falls through.
                var index = (res & 0xFFF);
                return new ErrorCode(res,
                    $"Le groupe d’identifiant {index} attendu une seule fois dans la zone de mémoire présentée en entrée de la fonction manque ou bien figure plusieurs fois dans cette zone.", index);
            }

            if (0xC300 <= res && res <= 0xCFFF)
            {
                // Only codes from 0xC300 up reach here, so 0xC000 to 0xC2FF go to the table;
                // 0xC305 gives 5.
                var index = res - 0xC300;

                return new ErrorCode(res,
                    $"La valeur du {index}ème champ est incohérente.", index);
            }

            if (0xE000 < res && res <= 0xE0FF)
            {
                // The index is the low byte, so 0xE00A gives 10, the position of the benefit
                // within the invoice.
                var index = (res & 0xFF);

                return new ErrorCode(res,
                    $"Contenu du sous-ensemble de groupes de données rattachés à la {index}ème prestation\r\n(groupe 1610) incohérent dans la zone de mémoire présentée en entrée (le numéro\r\nd'ordre de la prestation incriminée au sein de la Facture, i, est représenté par les deux\r\nderniers chiffres hexadécimaux du code de retour) :\r\n- soit le numéro de la prestation de rattachement que contient l'un des groupes qui le\r\ncompose ne correspond pas à celui de la prestation qui le précède au sein de la zone\r\nde mémoire présentée en entrée de la fonction,\r\n- soit le groupe 1820 qu'il contient présente un code de justification d'exonération du\r\nticket modérateur dont la valeur est incorrecte.", index);
            }

            if (0xF610 <= res && res <= 0xF61F)
            {
                // Each 0xF6x0 to 0xF6xF block below takes the low nibble as the file number; for
                // example 0xF613 gives file 3.
                var index = (res & 0xf);

                return new ErrorCode(res,
                    $"Le fichier {index} est inaccessible en lecture (inexistant ou pas de droits d'accès).",
                    index);
            }

            if (0xF620 <= res && res <= 0xF62F)
            {
                var index = (res & 0xf);

                return new ErrorCode(res,
                    $"La version du fichier {index} est incompatible avec la bibliothèque des SSV.", index);
            }

            if (0xF630 <= res && res <= 0xF63F)
            {
                var index = (res & 0xf);

                return new ErrorCode(res,
                    $"L'intégrité du fichier {index} est incorrecte.", index);
            }

            if (0xF640 <= res && res <= 0xF64F)
            {
                var index = (res & 0xf);

                return new ErrorCode(res,
                    $"La structure interne du fichier {index} est invalide.", index);
            }

            if (0xF650 <= res && res <= 0xF65F)
            {
                var index = (res & 0xf);

                return new ErrorCode(res,
                    $"Le fichier {index} n'a pas pu être chargé en mémoire.", index);
            }

            if (0xF660 <= res && res <= 0xF66F)
            {
                var index = (res & 0xf);

                return new ErrorCode(res,
                    $"Le nom du fichier {index} est invalide.", index);
            }

            if (0xF900 < res && res <= 0xFAFF)
            {
                // Offset from 0xF900, so 0xF90A gives 10 and 0xFA00 gives 256. 0xF900 itself is
                // excluded.
                var index = res - 0xf900;

                return new ErrorCode(res,
                    $"{index}ème groupe de données non valide ou mal positionné au sein de la zone de mémoire\r\nprésentée en entrée.", index);
            }

            // Both bounds are exclusive here, so 0xFD00 and 0xFDFF go on to later checks.
            if (0xFD00 < res && res < 0xFDFF)
            {
                var index = (res & 0xff);

                return new ErrorCode(res,
                    $"Contenu du {index}ème ARL incorrect (le N° d'ordre de l'ARL incriminé)", index);
            }

            if (0xFE00 < res && res <= 0xFEFF)
            {
                var index = (res & 0xff);

                return new ErrorCode(res,
                    $"Interface Full PC/SC : WARNING : certains certificats de chiffrement ne sont plus valides\r\n(date de fin de validité expirée).", index);
            }

            // Every code from 0xFFF0 to 0xFFFF shares one internal-error message with no index.
            if (0xFFF0 <= res)
            {
                return new ErrorCode(res,
                    $"Erreurs internes aux Services SESAM-Vitale.");
            }

            // Codes that match none of the ranges, including the excluded bounds above, are looked
            // up in the CSV.
            return GetErrorCode(res);
        }

        private static ErrorCode GetErrorCode(ushort res)
        {
            // Linear search on the code; when no row matches, a fallback entry with the code and a
            // support hint is built.
            var errorCode = GetErrorCodes().FirstOrDefault(x => x.Code == res);
            if (errorCode == null)
            {
                errorCode = new ErrorCode(res, $"Erreur inconnue {res}", "Contactez le support");
            }

            return errorCode;
        }

        private static IReadOnlyList<ErrorCode> GetErrorCodes()
        {
            // Once loaded, the list is reused, so the resource is read and parsed only on the
            // first lookup.
            if (_errorCodes != null)
            {
                return _errorCodes;
            }
            
            var assembly = Assembly.GetExecutingAssembly();
            const string resourceName = "LannoTix.Core.Resources.Raw.Errors.csv";
            // The name must match the embedded resource path. If it does not, the stream is null
            // and the StreamReader constructor throws ArgumentNullException.
            using var stream = assembly.GetManifestResourceStream(resourceName);
            using var reader = new StreamReader(stream);
            // true tells the reader that the first row holds headers, and ';' is the field
            // separator.
            using var csv = new CsvReader(reader, true,';');
            
            var data = new List<ErrorCode>();
            foreach (var record in csv)
            {
                // Column 0 is parsed as a decimal ushort and throws on non-numeric text or values
                // above 65535. Columns 2 and 3 fill the two text fields, and column 1 is not read.
                var error = new ErrorCode(ushort.Parse(record[0]), record[2], record[3]);
                data.Add(error);
            }
            
            _errorCodes = data;
            return _errorCodes;
        }
    }
}
