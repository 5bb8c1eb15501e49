/*
 * Builds the messages this client sends and stores screenshot data it receives. ExecuteFrame packs
 * a binary frame with this layout: a 0x68 start byte, the body length as four big-endian bytes,
 * the client type, the ASCII serial, the data type, the body, an XOR checksum and a 0x16 end byte.
 * Most other members serialize anonymous objects with .Json() into command strings keyed by a
 * "type" field. The expression-bodied properties rebuild their JSON on every read. ShortCat and
 * ShortCatTaskId write image bytes into a "cutscreen" folder under the temp path. ShortCatTaskId
 * first checks an incoming frame's header against the expected task id and length.
 */
using SkiaSharp;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace ZalveLix.Foundation
{
    public static class VVideoCommand
    {
        public static byte[] ExecuteFrame(string sn, byte[] body, byte clientType = 0, byte dataType = 6)
        {
            int offset = 0;
            var innerBytes = Encoding.ASCII.GetBytes(sn);
            var count = body.Length;
            // The frame has 1 start byte, 4 length bytes, 1 client type byte, the serial bytes, 1
            // data type byte, the body, 1 checksum byte and 1 end byte. Example: serial "AB" with
            // a 3-byte body gives 1+4+1+2+1+3+1+1 = 14 bytes.
            var totalLen = 1 + 4 + 1 + innerBytes.Length + 1 + count + 1 + 1;
            Span<byte> buf = new byte[totalLen];
            buf[offset++] = 0x68;
            // The body length is written most significant byte first; a 300-byte body gives 00 00
            // 01 2C.
            buf[offset++] = Convert.ToByte((count & 0xFF000000) >> 24);
            buf[offset++] = Convert.ToByte((count & 0x00FF0000) >> 16);
            buf[offset++] = Convert.ToByte((count & 0x0000FF00) >> 8);
            buf[offset++] = Convert.ToByte(count & 0x000000FF);
            buf[offset++] = clientType;
            for (var i = 0; i < innerBytes.Length; i++)
            {
                buf[offset++] = innerBytes[i];
            }
            buf[offset++] = dataType;
            for (var i = 0; i < body.Length; i++)
            {
                buf[offset++] = body[i];
            }
            // The checksum covers totalLen - 3 bytes starting after the start byte: everything up
            // to the last body byte, excluding the start, checksum and end bytes. In the 14-byte
            // example that is indexes 1 to 11, or 11 bytes.
            buf[offset++] = BccCheck(buf[1..], totalLen - 3);
            buf[offset++] = 0x16;
            // ToArray copies the span into a new array of exactly totalLen bytes.
            return buf.ToArray();
        }

        /// <summary>
        /// BccCheck XORs the first len bytes together; a len of 0 returns 0.
        /// </summary>
        private static byte BccCheck(Span<byte> data, int len)
        {
            byte ret = 0;
            for (var i = 0; i < len; i++)
            {
                ret ^= data[i];
            }
            return ret;
        }

        /// <summary>
        /// Serializes to a nested shape, e.g. {"type":"bitRate","data":{"bit":...}}, with property
        /// names taken from the anonymous members.
        /// </summary>
        public static string GetBitRate(int bit)
        {
            return new
            {
                type = "bitRate",
                data = new
                {
                    bit
                }
            }.Json();
        }
        public static string GetPhoneSize => new
        {
            type = "getPhoneSize"
        }.Json();

        public static string ShowHiddenApps => new
        {
            type = "hideApp",
            data = new
            {
                show = 2
            }
        }.Json();

        public static string SetPhoneSize(int width, int height, int dpi)
        {
            return new
            {
                type = "setPhoneSize",
                data = new
                {
                    width,
                    height,
                    dpi,
                }
            }.Json();
        }


        /// <summary>
        /// The key code comes from AndroidKeyMap using both the pressed key and the system key.
        /// </summary>
        public static string KeyCode(Key key, Key systemkey)
        {
            return new
            {
                type = "keyCode",
                data = new
                {
                    key = AndroidKeyMap.GetKeyCode(key, systemkey)
                }
            }.Json();
        }

        /// <summary>
        /// Switch, Back and Home look up their codes by name, while VolumeDown and VolumeUp pass
        /// WPF Key values.
        /// </summary>
        public static string Switch => new
        {
            type = "keyCode",
            data = new
            {
                key = AndroidKeyMap.GetKeyCode("Switch"),
            }
        }.Json();

        public static string Back => new
        {
            type = "keyCode",
            data = new
            {
                key = AndroidKeyMap.GetKeyCode("Back"),
            }
        }.Json();

        public static string Home => new
        {
            type = "keyCode",
            data = new
            {
                key = AndroidKeyMap.GetKeyCode("Home"),
            }
        }.Json();

        public static string VolumeDown => new
        {
            type = "keyCode",
            data = new
            {
                key = AndroidKeyMap.GetKeyCode(Key.VolumeDown),
            }
        }.Json();

        public static string VolumeUp => new
        {
            type = "keyCode",
            data = new
            {
                key = AndroidKeyMap.GetKeyCode(Key.VolumeUp),
            }
        }.Json();

        /// <summary>
        /// Unlike most commands, the type here is the string "7", not a descriptive name.
        /// </summary>
        public static string Loggin(long deviceId) => new
        {
            type = "7",
            data = new
            {
                deviceId = deviceId
            }
        }.Json();


        public static string ForwardMsg(object obj) => new
        {
            type = "forwardMsg",
            data = obj
        }.Json();


        /// <summary>
        /// The default runMode equals ShortCatTaskId's default taskId, "213212". This member puts
        /// it under "args" rather than "data".
        /// </summary>
        public static string CaptureScreen(string runMode = "213212") => new
        {
            type = "shortCat",
            args = new
            {
                runMode
            }
        }.Json();

        /// <summary>
        /// FrameRate, Rate and Resolution all send a numeric type 5 and differ only in the shape of
        /// their data object.
        /// </summary>
        public static string FrameRate(uint frame_rate) => new
        {
            type = 5,
            data = new
            {
                frame_rate
            }
        }.Json();

        public static string InputMethod(uint type = 1) => new
        {
            type = "InputMethod",
            data = new
            {
                type,
            }
        }.Json();

        public static string InputText(string keyBoardData, int position = 1, string taskId = "213210") => new
        {
            type = "KeyoardInfo",
            data = new
            {
                keyBoardData,
                position,
                taskId,
            }
        }.Json();

        public static string Cutting(string str, string taskId = "213211") => new
        {
            type = "cutting",
            data = new
            {
                str,
                taskId,
            }
        }.Json();

        /// <summary>
        /// The width follows from bit: 4 gives 1280, 3 gives 960, and any other value gives 800.
        /// </summary>
        public static string Rate(int bit) => new
        {
            type = 5,
            data = new
            {
                bit,
                width = bit == 4 ? 1280 : bit == 3 ? 960 : 800,
            }
        }.Json();

        public static string Resolution(uint bit) => new
        {
            type = 5,
            data = new
            {
                bit,
                version = 7
            }
        }.Json();
        /// <summary>
        /// 摇一摇
        /// </summary>
        public static string Shakeit => new
        {
            type = "shakeit",
            data = new
            {
            }
        }.Json();

        public static string Blow => new
        {
            type = "blow",
            data = new
            {
            }
        }.Json();


        /// <summary>
        /// The event data type is 0 for down, 1 for up and 2 for move; pointerId defaults to 99 in
        /// all three.
        /// </summary>
        public static string MouseDown(Point point, int pointerId = 99, int count = 1) => new
        {
            type = "event",
            data = new
            {
                type = 0,
                count,
                pointerId,
                x = point.X,
                y = point.Y,
            }
        }.Json();

        public static string MouseUp(Point point, int pointerId = 99, int count = 1)
        {
            // An infinite X or Y resets the whole point to (0, 0) before serializing.
            if (double.IsInfinity(point.X) || double.IsInfinity(point.Y))
            {
                point = new Point(0, 0);
            }
            return new
            {
                type = "event",
                data = new
                {
                    type = 1,
                    count,
                    pointerId,
                    x = point.X,
                    y = point.Y,
                }
            }.Json();
        }

        public static string MouseMove(Point point, int pointerId = 99, int count = 1) => new
        {
            type = "event",
            data = new
            {
                type = 2,
                count,
                pointerId,
                x = point.X,
                y = point.Y,
            }
        }.Json();

        public static void ShortCat(ArraySegment<byte> data, string name)
        {
            try
            {
                // The received bytes are decoded to a bitmap and then re-encoded as JPEG at
                // quality 100. Any failure on the way is logged, not thrown.
                using var rawImageData = SKBitmap.Decode(data);
                string folder = Path.Combine(Path.GetTempPath(), "cutscreen");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // The target name is passed through V.FileRename before the file is opened.
                using var stream = new FileStream(V.FileRename(Path.Combine(folder, $"{name}.jpg")), FileMode.OpenOrCreate);
                using var image = SKImage.FromBitmap(rawImageData);
                using var encodedData = image.Encode(SKEncodedImageFormat.Jpeg, 100);
                encodedData.SaveTo(stream);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, nameof(VVideoCommand) + "." + nameof(ShortCat));
            }
        }

        public static void ShortCatTaskId(ArraySegment<byte> data, string name, string taskId = "213212")
        {
            // A valid frame has byte 0 = 0x68 and byte 1 = 10, a 6-byte UTF-8 task id at bytes 2
            // to 7, and a big-endian payload length at bytes 8 to 11. The payload runs from byte
            // 12 up to the last two bytes, and the final byte is 0x16.
            if (data.Count <= 2)
            {
                return;
            }
            // The byte just before the 0x16 end byte is not checked.
            if (data.First() != 0x68 || data.Last() != 0x16)
            {
                return;
            }
            if (data[1] != 10)
                return;
            if (Encoding.UTF8.GetString(data[2..8]) != taskId)
                return;
            // Example: a 20-byte frame whose length field reads 6 has a payload from byte 12 to
            // byte 18, 6 bytes long, so it passes.
            var len = BinaryPrimitives.ReadInt32BigEndian(data[8..12]);
            var buffer = data[12..^2];
            // Any header mismatch returns silently, without logging or writing anything.
            if (len != buffer.Count)
                return;
            try
            {
                string folder = Path.Combine(Path.GetTempPath(), "cutscreen");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                using var stream = new FileStream(V.FileRename(Path.Combine(folder, $"{name}.png")), FileMode.OpenOrCreate);
                // The payload is written unchanged under a .png name, with no decoding.
                stream.Write(buffer);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, nameof(VVideoCommand) + "." + nameof(ShortCat));
            }
        }

    }
}
