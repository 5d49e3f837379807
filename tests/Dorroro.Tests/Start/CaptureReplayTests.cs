using System;
using System.Collections.Generic;
using System.IO;
using Dorroro.Core;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The capture manager the bootstrapper registers replays a pcapng capture to the active
    /// plugins: each frame with its timestamp in nanoseconds, with progress up to 100 %.
    /// </summary>
    public class CaptureReplayTests
    {
        private static byte[] Block(uint type, byte[] body)
        {
            // The 12 bytes are the block type, the leading length and the trailing length, four
            // bytes each. The length is written at both ends of the block.
            var length = 12 + body.Length;
            var block = new List<byte>();
            block.AddRange(BitConverter.GetBytes(type));
            block.AddRange(BitConverter.GetBytes((uint)length));
            block.AddRange(body);
            block.AddRange(BitConverter.GetBytes((uint)length));
            return block.ToArray();
        }

        private static byte[] InterfaceBody(byte? timestampResolution)
        {
            var body = new List<byte> { 1, 0, 0, 0, 0xFF, 0xFF, 0, 0 };
            if (timestampResolution.HasValue)
            {
                // This adds option 9 with length 1 and the resolution byte, padded to four bytes,
                // followed by four zero bytes that end the options.
                body.AddRange(new byte[] { 9, 0, 1, 0, timestampResolution.Value, 0, 0, 0, 0, 0, 0, 0 });
            }

            return body.ToArray();
        }

        private static byte[] PacketBody(ulong timestamp, byte[] frame)
        {
            var body = new List<byte>();
            body.AddRange(BitConverter.GetBytes(0u));
            // The 64-bit timestamp is written high half first, then low half.
            body.AddRange(BitConverter.GetBytes((uint)(timestamp >> 32)));
            body.AddRange(BitConverter.GetBytes((uint)timestamp));
            body.AddRange(BitConverter.GetBytes((uint)frame.Length));
            body.AddRange(BitConverter.GetBytes((uint)frame.Length));
            body.AddRange(frame);
            // Blocks must stay 32-bit aligned. With the 60-byte frames used here, no padding is
            // added.
            while (body.Count % 4 != 0)
            {
                body.Add(0);
            }

            return body.ToArray();
        }

        private static string WriteCapture(byte? timestampResolution, params ulong[] timestamps)
        {
            var path = Path.Combine(Path.GetTempPath(), "dorroro-capture-" + Path.GetRandomFileName() + ".pcapng");
            var file = new List<byte>();
            file.AddRange(Block(0x0A0D0D0A, new byte[] { 0x4D, 0x3C, 0x2B, 0x1A, 1, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }));
            file.AddRange(Block(1, InterfaceBody(timestampResolution)));
            var frame = new byte[60];
            for (var i = 0; i < timestamps.Length; i++)
            {
                // Numbering the frames 1, 2, ... lets the callback check their order. The buffer
                // is copied into the block before the next frame overwrites it.
                frame[0] = (byte)(i + 1);
                file.AddRange(Block(6, PacketBody(timestamps[i], frame)));
            }

            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// Without the resolution option, timestamps count microseconds, so 1,500,000 becomes
        /// 1,500,000,000 ns. With resolution 9 they already count nanoseconds.
        /// </summary>
        [Theory]
        [InlineData(null, 1500000UL, 1500000000L)]
        [InlineData((byte)9, 1500000UL, 1500000L)]
        public void ActivePluginGetsEveryFrameWithItsTimeInNanoseconds(byte? timestampResolution, ulong timestamp, long nanoseconds)
        {
            var path = WriteCapture(timestampResolution, timestamp, timestamp + 1);
            var captureManager = new CaptureManager(null);
            var frames = new List<Tuple<byte, long>>();
            var inactive = 0;
            var percents = new List<int>();
            captureManager.RegisterFrameCallback("trace", (packet, file, time) => frames.Add(Tuple.Create(packet.Buffer[0], time)));
            captureManager.RegisterFrameCallback("idle", (packet, file, time) => inactive++);
            // Only "trace" is made active, so the "idle" callback must never run.
            captureManager.RegisterAllCallbacks("trace");
            captureManager.ProgressUpdated += (s, e) => percents.Add(e.Percent);

            try
            {
                captureManager.ProcessCaptureFile(path);
            }
            finally
            {
                File.Delete(path);
            }

            // The second frame is one tick later, and nanoseconds / timestamp is the length of one
            // tick: 1,500,000,000 / 1,500,000 = 1000 ns without the option, and 1 ns with
            // resolution 9.
            Assert.Equal(new[] { Tuple.Create((byte)1, nanoseconds), Tuple.Create((byte)2, nanoseconds + nanoseconds / (long)timestamp) }, frames);
            Assert.Equal(0, inactive);
            Assert.Equal(100, percents[percents.Count - 1]);
        }
    }
}
