/*
 * Loads JSON assets through AssetBundleLoad and compresses or expands byte data with LZMA. The two
 * JSON loaders differ only in the "data/" or "text/" prefix added to the name, and both parse the
 * TextAsset text with LitJson. Both directions share one compressed layout: the encoder's 5
 * property bytes, an 8-byte original length from BitConverter, then the LZMA stream. The
 * byte-array methods wrap the stream methods and copy their MemoryStream results into arrays.
 */
using UnityEngine;
using System.IO;
using LitJson;
using SevenZip.Compression.LZMA;
using SevenZip;


namespace Britero.Core
{
    public partial class Utils
    {
        public static JsonData LoadJsonFile(string jsonFileName)
        {
            TextAsset txt = AssetBundleLoad<TextAsset>("data/" + jsonFileName);
            string jsonText = txt.text;

            JsonData json = JsonMapper.ToObject(jsonText);

            return json;
        }

        public static JsonData LoadTextJsonFile(string jsonFileName)
        {
            TextAsset txt = AssetBundleLoad<TextAsset>("text/" + jsonFileName);
            string jsonText = txt.text;

            JsonData json = JsonMapper.ToObject(jsonText);

            return json;
        }

        //LZMA压缩解压的字节流(注：压缩和解压的压缩头要同步才行)
        public static byte[] CompressLZMA(byte[] inputBytes)
        {
            Stream inStream = new MemoryStream(inputBytes);
            Stream outStream = CompressLZMA(inStream);

            //转成byte
            byte[] ret = new byte[outStream.Length];
            // After encoding, the returned stream sits at its end, so it is rewound before
            // copying; the 13 header bytes are part of the resulting array.
            outStream.Seek(0, SeekOrigin.Begin);
            outStream.Read(ret, 0, (int)outStream.Length);

            outStream.Close();
            inStream.Close();

            return ret;
        }

        //LZMA压缩文件流
        public static Stream CompressLZMA(Stream inputStream)
        {
            //LZMA的压缩头是5直接，第一位是压缩参数、后面4直接是整个解压字典的大小
            Encoder encoder = new Encoder();
            Stream ouputStream = new MemoryStream();

            encoder.WriteCoderProperties(ouputStream);
            // The input length is written as 8 bytes in the machine's byte order, and
            // DecompressLZMA reads it back as the output size. The value is the whole stream
            // Length, not the bytes left after the current position.
            ouputStream.Write(System.BitConverter.GetBytes(inputStream.Length), 0, 8);
            encoder.Code(inputStream, ouputStream, inputStream.Length, -1, null);
            return ouputStream;
        }

        //LZMA解压的字节流
        public static byte[] DecompressLZMA(byte[] inputBytes)
        {
            Stream encodedInStream = new MemoryStream(inputBytes);

            Stream decodedOutStream = DecompressLZMA(encodedInStream);

            byte[] ret = new byte[decodedOutStream.Length];
            decodedOutStream.Seek(0, SeekOrigin.Begin);
            decodedOutStream.Read(ret, 0, (int)decodedOutStream.Length);

            decodedOutStream.Close();
            encodedInStream.Close();

            return ret;
        }

        //LZMA解压的文件流
        public static Stream DecompressLZMA(Stream inputStream)
        {
            Decoder decoder = new Decoder();
            Stream outputStream = new MemoryStream();

            //先读取原始输入流的5位压缩头
            byte[] propertiesBytes = new byte[5];
            // Reading the 13 header bytes leaves the stream at the start of the LZMA data that
            // Code consumes.
            inputStream.Read(propertiesBytes, 0, 5);
            //8字节的解压后数据长度
            byte[] blockSizeInfo = new byte[8];
            inputStream.Read(blockSizeInfo, 0, 8);
            long fileSize = System.BitConverter.ToInt64(blockSizeInfo, 0);

            //设置解压头
            decoder.SetDecoderProperties(propertiesBytes);
            // inputStream.Length counts the whole stream, header included. fileSize, the stored
            // original length, sets how many bytes go to the output.
            decoder.Code(inputStream, outputStream, inputStream.Length, fileSize, null);

            return outputStream;
        }
    }
}
