/*
 * Writes and reads a DataMatrix as a text header followed by a binary payload from an
 * IMatrixCompressor. Save writes bracketed header lines: version, projection coefficients, grid
 * size, data type, compression name (plus the NullEarth accuracy), date and metadata. It then
 * writes "[End]", one zero byte and the compressor's output. Load reads the stream one byte at a
 * time up to that zero byte and parses the header. It picks a compressor from the recorded name
 * unless one is given, and lets that compressor decode the rest of the same stream. The other
 * public methods wrap Load and Save for byte arrays, memory streams, background tasks and matrices
 * stored back to back, and Load reports any failure by returning null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Obviria.Core.Data
{
    public static class DataMatrixSerializer
    {
        #region Instance Methods

        /// <summary>
        /// Maps a name to a new compressor; the names are the same strings Save writes in the
        /// [Compression] line and Load recognizes. compressionFactor reaches only NullEarth, as the
        /// accuracy it writes with, and the other compressors ignore it. A null or unknown name
        /// goes to the default case and throws.
        /// </summary>
        public static IMatrixCompressor CompressorFactory(string compressorName, float compressionFactor)
        {
            IMatrixCompressor matrixCompressor = null;
            switch (compressorName)
            {
                case "NullEarth":
                    matrixCompressor = new MatrixCompressorNullEarth(compressionFactor);
                    break;

                case "SimpleFloat":
                    matrixCompressor = new MatrixCompressorSimpleFloat();
                    break;

                case "SimpleFloatNoGZip":
                    matrixCompressor = new MatrixCompressorSimpleFloatNoGZip();
                    break;

                case "SimpleText":
                    matrixCompressor = new MatrixCompressorSimpleText();
                    break;
                case "ByteQuantized":
                    matrixCompressor = new MatrixCompressorByteQuantized();
                    break;
                default:
                    throw new Exception("Specified Matrx Compressor does not exist");
            }
            return matrixCompressor;
        }

        /// <summary>
        /// Serializes into a new MemoryStream and rewinds it so the caller reads from the start.
        /// Any exception from Save, an unknown compressor included, is swallowed: the half-written
        /// stream is disposed and null is returned, so callers must check for null.
        /// </summary>
        public static Stream CreateStream(DataMatrix matrix, IMatrixCompressor compressor)
        {
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                Save(matrix, stream, compressor);
                stream.Seek(0, SeekOrigin.Begin);
            }
            catch
            {
                if (stream != null) stream.Dispose();
                stream = null;
            }

            return stream;
        }

        /// <summary>
        /// Load matches header lines by key, so their order does not matter to it. The zero byte,
        /// however, must follow [End] directly and be followed by the payload, which the compressor
        /// writes at the stream's current position. A null compressor matches none of the type
        /// checks below and throws after part of the header is already written.
        /// </summary>
        public static void Save(DataMatrix matrix, Stream stream, IMatrixCompressor matrixCompressor)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            #region Create general header of the stream

            // Exactly six projection coefficients are written and ReadCoefs requires six when
            // reading back; a shorter array throws IndexOutOfRangeException here.
            double[] coefs = matrix.Projection.Coefficients;
            float[] matrixData = matrix.Data;

            // The writer is flushed but not disposed, because disposing a StreamWriter also closes
            // the stream that still has to take the zero byte and the payload. With no encoding
            // given it writes UTF-8 without a byte order mark, which the StreamReader in Load
            // reads by default.
            StreamWriter headerWriter = new StreamWriter(stream);

            string version = $"[Version] 1";
            headerWriter.WriteLine(version);

            // InvariantCulture keeps '.' as the decimal separator, so the space-separated numbers
            // parse back in ReadCoefs whatever the machine's culture.
            string projStr = string.Format(CultureInfo.InvariantCulture, "[Projection] {0} {1} {2} {3} {4} {5}", coefs[0], coefs[1], coefs[2], coefs[3], coefs[4], coefs[5]);
            headerWriter.WriteLine(projStr);

            string sizeStr = string.Format(CultureInfo.InvariantCulture, "[GridSize] {0} {1}", matrix.Size.Width, matrix.Size.Height);
            headerWriter.WriteLine(sizeStr);

            string dataTypeStr = string.Format(CultureInfo.InvariantCulture, "[DataType] {0}", matrix.Type.Name);
            headerWriter.WriteLine(dataTypeStr);

            string compressionStr;
            // The compressor's concrete type decides the name stored in [Compression]; Load and
            // CompressorFactory rebuild the compressor from that same name.
            if (matrixCompressor is MatrixCompressorSimpleFloat)
                compressionStr = "SimpleFloat";
            else if (matrixCompressor is MatrixCompressorSimpleFloatNoGZip)
                compressionStr = "SimpleFloatNoGZip";
            else if (matrixCompressor is MatrixCompressorSimpleText)
                compressionStr = "SimpleText";
            else if (matrixCompressor is MatrixCompressorByteQuantized)
                compressionStr = "ByteQuantized";
            else if (matrixCompressor is MatrixCompressorNullEarth)
            {
                compressionStr = "NullEarth";
                // Only NullEarth gets a [CompressionInfo] line, and Load rejects a NullEarth
                // header without a parseable one. The compressor also writes the accuracy again at
                // the start of its payload.
                string compressionInfoStr = string.Format(CultureInfo.InvariantCulture, "[CompressionInfo] {0}", (matrixCompressor as MatrixCompressorNullEarth).Accuracy);
                headerWriter.WriteLine(compressionInfoStr);
            }
            else
                throw new Exception("Compressor is not known");
			
            string compressionCodeStr = string.Format(CultureInfo.InvariantCulture, "[Compression] {0}", compressionStr);
            headerWriter.WriteLine(compressionCodeStr);

            String dateStr;
            // The date is stored as a Windows file time (100-nanosecond ticks since 1601 UTC).
            // DateTime.MinValue is written as "0", which ReadDate turns back into MinValue.
            if (matrix.Date != DateTime.MinValue)
                dateStr = matrix.Date.ToFileTimeUtc().ToString();
            else
                dateStr = "0";

            dateStr = String.Format(CultureInfo.InvariantCulture, "[Date] {0}", dateStr);
            headerWriter.WriteLine(dateStr);

            // A single space separates the key from its value, so only the key must not contain a
            // space.
            foreach (String key in matrix.Metadata.Keys)
            {
                String value = matrix.Metadata[key];
                // A key or value containing '[' or ']' splits into more than three parts on load,
                // so ReadHeaderLine rejects the line and Load returns null. Trailing spaces of a
                // value come back trimmed.
                string metaDataCodeStr = string.Format(CultureInfo.InvariantCulture, "[MetaData] {0} {1}", key, value);
                headerWriter.WriteLine(metaDataCodeStr);
            }

            // [End] is what stops the header loop in Load; without it the parser runs past the
            // last line and Load returns null.
            headerWriter.WriteLine("[End]");
            // Flush moves the buffered header text into the stream before anything is written to
            // the stream directly. Without it the zero byte and the payload would land ahead of
            // the header.
            headerWriter.Flush();

            // mark with 0 the end of header section
            byte[] buff = new byte[1];
            // In the UTF-8 header text a zero byte can only come from a U+0000 character in a
            // metadata string, so Load can stop at the first zero.
            stream.Write(buff, 0, 1);

            #endregion Create general header of the stream

            // The payload starts right after the zero byte. The gzip-based compressors seek back
            // within the stream while writing, so for them the stream must be seekable.
            matrixCompressor.Compress(stream, matrixData, matrix.Size);
        }

        private const double D = 6.0;
        private const double E = 310; // coefficient to obtain the 0-255 range
        private const double F = 2;

        private static byte ValueToByte(float waveHeight)
        {
            byte b;
            if (DataMatrix.IsNoData(waveHeight))
                b = 255; // 255 is the nodata value
            else
            {
                double d = (Math.Log10(waveHeight * F + D) - Math.Log10(D)) * E;
                d = Math.Round(d);
                if (d < 0)
                    d = 0; // should not happen
                if (d > 254)
                    d = 254; // should not happen
                b = (byte)d;
            }

            return b;
        }

        /// <summary>
        /// Wraps the array in a MemoryStream; a null array gives null, as any failure inside Load
        /// does.
        /// </summary>
        public static DataMatrix Load(byte[] buffer, IMatrixCompressor matrixCompressor)
        {
            if (buffer == null)
                return null;

            DataMatrix res = null;
            if (buffer != null)
            {
                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    res = Load(stream, matrixCompressor);
                }
            }
            return res;
        }

        /// <summary>
        /// Reads matrices stored back to back until the stream is exhausted. Each Load call has to
        /// leave the position at the start of the next header, and ObviriaGZip restores the
        /// position to the end of its block for that purpose. A non-seekable stream is first copied
        /// whole into memory, because the loop needs Position and Length. An entry Load cannot read
        /// yields null, which is added as is; a compressor passed in is reused for every entry.
        /// </summary>
        public static DataMatrixList LoadMulti(Stream stream, IMatrixCompressor matrixCompressor = null)
        {
            DataMatrixList res = new DataMatrixList();
            if (stream.CanSeek)
            {
                while (stream.Position < stream.Length)
                {
                    DataMatrix mat = Load(stream, matrixCompressor);
                    res.Add(mat);
                }
            }
            else
            {
                using (MemoryStream subStream = new MemoryStream())
                {
                    stream.CopyTo(subStream);
                    subStream.Position = 0;
                    while (subStream.Position < subStream.Length)
                    {
                        DataMatrix mat = Load(subStream, matrixCompressor);
                        res.Add(mat);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Runs the synchronous Load on a thread-pool thread, so the caller must leave the stream
        /// alone until the task completes. Failures still arrive as a null result, not as a faulted
        /// task.
        /// </summary>
        public async static Task<DataMatrix> LoadAsync(Stream stream, IMatrixCompressor matrixCompressor = null)
        {
            DataMatrix res = null;
            await Task.Run(() =>
            {
                res = Load(stream, matrixCompressor);
            });
            return res;
        }
        /// <summary>
        /// Any error in the header or the payload is logged and turned into a null result instead
        /// of an exception.
        /// </summary>
        public static DataMatrix Load(Stream stream, IMatrixCompressor matrixCompressor = null)
        {
            DataMatrix res = null;
            try
            {
                // we read the header despite we do not know its size (it could be of varying length)
                // to do so we read byte by byte until we detect that the new dimension of the matrix
                // is read

                MemoryStream stream2 = new MemoryStream();
                // Starting at 1 makes the loop run at least once. Reading single bytes stops
                // exactly after the zero byte, leaving the source stream at the first payload
                // byte, where a buffered reader on it would have consumed payload too. End of
                // stream also ends the loop, and the truncated header then fails to parse.
                int readByte = 1;
                byte[] buffer = new byte[1];
                int j = 0;
                while (readByte != 0)
                {
                    readByte = stream.ReadByte();
                    if (readByte == -1)
                        break;
                    buffer[0] = (byte)readByte;
                    stream2.Write(buffer, 0, 1);
                    string str = ASCIIEncoding.ASCII.GetString(buffer);
                    j++;
                }

                stream2.Flush();
                stream2.Position = 0;
                byte[] headerBytes = stream2.ToArray();
                string parseMeTest = ASCIIEncoding.ASCII.GetString(headerBytes);
                // The header copy is rewound so the StreamReader starts at its first line; parsing
                // stops at [End], before the trailing zero byte.
                stream2.Position = 0;


                // reading the header
                Size2D size = Size2D.Empty;
                double[] coefs = null;
                DataTypeAlternatives dataType = DataTypeAlternatives.Unknown;
                DateTime date = DateTime.MinValue;
                Dictionary<String, String> metadata = new Dictionary<string, string>();
                // These keep their initial values when the header lacks [Compression] or
                // [CompressionInfo]; -1 is what the NullEarth branch below treats as missing.
                string nomCompressor = "";
                float compressionFactor = -1;
                
                using (StreamReader sr = new StreamReader(stream2))
                {
                    // making sure it is where it should be
                    sr.DiscardBufferedData();

                    string line = sr.ReadLine();
                    string key;
                    string value;
                    // A bracketed first line selects the key-based format; any other first line
                    // falls back to the older fixed layout.
                    if (ReadHeaderLine(line, out key, out value))
                    {
                        bool foundEnd = false;
                        do
                        {
                            // Unknown keys fall through the switch and are ignored, and a repeated
                            // key keeps its last value, metadata keys included.
                            if (key != null)
                                switch (key)
                                {
                                    case "Version": break; //nothing for now
                                    // Example: "[GridSize] 10 20" gives width 10 and height 20.
                                    case "GridSize": size = ReadSize(value); break;
                                    case "Projection": coefs = ReadCoefs(value); break;
                                    case "DataType": dataType = DataTypeAlternatives.FromVariableName(value); break;
                                    case "Date": date = ReadDate(value); break;
                                    case "Compression": nomCompressor = value; break;
                                    case "CompressionInfo":
                                         // A value that does not parse resets the factor to -1, so
                                         // a NullEarth header with a bad accuracy fails like one
                                         // with none.
                                         if(!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out compressionFactor))
                                            compressionFactor = -1;
                                        break;
                                    case "MetaData":
                                        string keyMD;string valueMD;
                                        if (ReadMetadata(value, out keyMD, out valueMD))
                                            metadata[keyMD] = valueMD;
                                        break;
                                    case "End":
                                        foundEnd = true;
                                        break;
                                }

                            // Every line before [End] must be bracketed; a plain line, or running
                            // out of lines, throws and Load returns null.
                            if (!foundEnd)
                                if (!ReadHeaderLine(sr.ReadLine(), out key, out value))
                                    throw new Exception();
                        } while (!foundEnd) ;
                    }
                    else
                    {
                        // old parsing
                        coefs = ReadCoefs(line);
                        // In the older layout the first line, already read, holds the six
                        // coefficients, followed by the grid size, the data type name and the
                        // date, all without brackets. No compression name is stored, so the
                        // fallback below applies unless the caller passes a compressor.
                        size = ReadSize(sr.ReadLine());
                        dataType = DataTypeAlternatives.FromVariableName(sr.ReadLine());
                        date = ReadDate(sr.ReadLine());
                    }
                }

                // he recreates the matrix from the coefficient
                AffineProjection projection = new AffineProjection(coefs);
                // checked turns an overflowing Width*Height into an OverflowException, which the
                // catch below converts to a null result instead of allocating a wrapped size.
                float[] matrix = new float[checked(size.Width * size.Height)];

                // and we load from the stream the corresponding data
                // here we know the size of the header, so we process only it
                if (matrixCompressor == null)
                {
                    // The header accuracy only serves to construct the compressor here, because
                    // MatrixCompressorNullEarth.Decompress reads the accuracy stored at the start
                    // of its own payload. An empty or unrecognized name falls back to SimpleText.
                    if (nomCompressor == "NullEarth")
                    {
                        if (compressionFactor == -1)
                            throw new Exception();
                        matrixCompressor = new MatrixCompressorNullEarth(compressionFactor);
                    }
                    else if (nomCompressor == "SimpleFloat")
                        matrixCompressor = new MatrixCompressorSimpleFloat();
                    else if (nomCompressor == "SimpleFloatNoGZip")
                        matrixCompressor = new MatrixCompressorSimpleFloatNoGZip();
                    else if (nomCompressor == "SimpleText")
                        matrixCompressor = new MatrixCompressorSimpleText();
                    else if (nomCompressor == "ByteQuantized")
                        matrixCompressor = new MatrixCompressorByteQuantized();
                    else
                        matrixCompressor = new MatrixCompressorSimpleText();
                }
                
                // Decoding continues on the original stream, which the byte-by-byte header read
                // left at the payload's first byte, not on the header copy.
                matrixCompressor.Decompress(stream, matrix, size);

                // we build the matrix, that's done!
                res = new DataMatrix(projection, matrix, size, date, dataType);
                // Metadata is applied after construction through SetMetadata, in the dictionary's
                // enumeration order.
                foreach (String key in metadata.Keys)
                {
                    res.SetMetadata(key, metadata[key]);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "erreur dans DataMatrixSerializer.Load");
                res = null;
            }

            return res;
        }

        /// <summary>
        /// Parses a file-time count. Text that is not a number, zero or a negative value all give
        /// DateTime.MinValue, matching the "0" Save writes for MinValue.
        /// </summary>
        private static DateTime ReadDate(string dateStr)
        {
            long dateLong;
            DateTime date = DateTime.MinValue;
            if (Int64.TryParse(dateStr, out dateLong))
            {
                if (dateLong > 0)
                    date = DateTime.FromFileTimeUtc(dateLong);
                else
                    date = DateTime.MinValue;
            }
            return date;
        }

        /// <summary>
        /// Expects exactly two space-separated integers, width then height, with repeated spaces
        /// allowed. Any other count or a negative number throws, and zero is accepted, giving an
        /// empty grid.
        /// </summary>
        private static Size2D ReadSize(string gridSizeStr)
        {
            string[] full = gridSizeStr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (full.Length != 2)
                throw new Exception();

            int width = int.Parse(full[0], CultureInfo.InvariantCulture);
            int height = int.Parse(full[1], CultureInfo.InvariantCulture);
            if (width < 0 || height < 0)
                throw new Exception();
            Size2D size = new Size2D(width, height);
            return size;
        }

        /// <summary>
        /// Splits on both brackets: "[GridSize] 10 20" becomes "", "GridSize" and " 10 20", giving
        /// key GridSize and the trimmed value "10 20", while "[End]" gives key End with an empty
        /// value. A line without brackets, with extra brackets or a null line (Split on null
        /// throws, which is caught) returns false with both outputs empty.
        /// </summary>
        private static bool ReadHeaderLine(string line, out string key, out string value)
        {
            key = "";
            value = "";

            bool res = false;

            try
            {
                string[] parts = line.Split(new char[] { '[', ']' }, StringSplitOptions.None);
                if (parts.Length == 3)
                {
                    key = parts[1];
                    value = parts[2].Trim();
                    res = true;
                }
            }
            catch
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Parses exactly six invariant-culture numbers separated by one or more spaces; another
        /// count or an unparseable number throws, which makes Load return null.
        /// </summary>
        private static double[] ReadCoefs(string coefStr)
        {
            double[] coefs = new double[6];
            string[] full = coefStr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (full.Length != 6)
                throw new Exception();

            for (int i = 0; i < 6; i++)
            {
                coefs[i] = double.Parse(full[i], CultureInfo.InvariantCulture);
            }
            return coefs;
        }

        /// <summary>
        /// Example: "units m/s" gives key "units" and value "m/s"; further spaces stay inside the
        /// value, so "a b c" gives key "a" and value "b c".
        /// </summary>
        private static bool ReadMetadata(string line, out String key, out String value)
        {
            key = "";
            value = "";

            bool res = false;

            try
            {
                // The first space ends the key; a line without a value leaves both empty and
                // returns false.
                string[] parts = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    key = parts[0];
                    value = parts[1];
                    res = true;
                }
            }
            catch
            {
                res = false;
            }

            return res;
        }
#endregion Instance Methods
    }
}
