/*
 * SetupRawData stores the text, and each Process call decodes it anew: trim, Base64 decode, GZip
 * decompress, and for the string form a UTF-8 decode. Calling a Process method before SetupRawData
 * or after ResetProcessor throws, because rawData is null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SeldaDex.Services {
    /// <summary>
    /// Unpacks a data package: the file is the Base64 text of GZip-compressed UTF-8 data.
    /// </summary>
    public class PackageProcessor {
        private string rawData;

        public void ResetProcessor() {
            rawData = null;
        }

        public void SetupRawData(string rawText) {
            rawData = rawText;
        }

        public byte[] ProcessDataToArray() {
            byte[] packed = ConvertBase64ToByte(rawData.Trim());
            using (MemoryStream output = new MemoryStream())
            using (GZipStream gzip = new GZipStream(new MemoryStream(packed), CompressionMode.Decompress)) {
                // Data that is not valid GZip makes this copy throw.
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }

        public string ProcessDataToString() {
            return Encoding.UTF8.GetString(ProcessDataToArray());
        }

        public static string ConvertFromBase64(string line) {
            return Encoding.UTF8.GetString(ConvertBase64ToByte(line));
        }

        public static byte[] ConvertBase64ToByte(string text) {
            return Convert.FromBase64String(text);
        }
    }
}
