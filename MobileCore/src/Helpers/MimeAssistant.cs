/*
 * Looks up a MIME type from a file extension in a fixed table and falls back to a default given by
 * the caller. The table's case-insensitive comparer and the removal of leading dots let ".JPG",
 * "jpg" and "Jpg" all reach the same entry.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Helpers
{
    /// <summary>
    /// Type MIME d'une extension de fichier (avec ou sans le point, casse ignorée).
    /// </summary>
    public static class MimeAssistant
    {
        /// <summary>
        /// OrdinalIgnoreCase matches keys regardless of case, so each extension is listed once in
        /// lower case. The pairs jpg/jpeg, tif/tiff and htm/html are separate keys that map to the
        /// same type.
        /// </summary>
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"pdf", "application/pdf"},
            {"jpg", "image/jpeg"},
            {"jpeg", "image/jpeg"},
            {"png", "image/png"},
            {"gif", "image/gif"},
            {"bmp", "image/bmp"},
            {"tif", "image/tiff"},
            {"tiff", "image/tiff"},
            {"heic", "image/heic"},
            {"webp", "image/webp"},
            {"svg", "image/svg+xml"},
            {"txt", "text/plain"},
            {"csv", "text/csv"},
            {"htm", "text/html"},
            {"html", "text/html"},
            {"xml", "application/xml"},
            {"json", "application/json"},
            {"rtf", "application/rtf"},
            {"doc", "application/msword"},
            {"docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"},
            {"xls", "application/vnd.ms-excel"},
            {"xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"},
            {"ppt", "application/vnd.ms-powerpoint"},
            {"pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation"},
            {"odt", "application/vnd.oasis.opendocument.text"},
            {"ods", "application/vnd.oasis.opendocument.spreadsheet"},
            {"zip", "application/zip"},
            {"mp3", "audio/mpeg"},
            {"m4a", "audio/mp4"},
            {"wav", "audio/wav"},
            {"ogg", "audio/ogg"},
            {"mp4", "video/mp4"},
            {"mov", "video/quicktime"},
            {"avi", "video/x-msvideo"},
            {"3gp", "video/3gpp"},
        };

        public static string GetMimeType(string extension, string defaultMimeType)
        {
            // Null or empty input returns the default without touching the table.
            if (string.IsNullOrEmpty(extension))
                return defaultMimeType;

            // TrimStart removes every leading dot, so "..pdf" also finds application/pdf. A lone
            // "." becomes empty and, like an unknown "exe", yields the default.
            return MimeTypes.TryGetValue(extension.TrimStart('.'), out var mimeType) ? mimeType : defaultMimeType;
        }
    }
}
