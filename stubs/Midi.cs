// Stand-in for the Sanford.Multimedia.Midi toolkit and for MIDI output devices, which this machine lacks:
// each device writes what it is sent to the console.
using System;

namespace Sanford.Multimedia.Midi {
    /// <summary>
    /// Channel commands with their MIDI status values.
    /// </summary>
    public enum ChannelCommand {
        NoteOff = 0x80,
        NoteOn = 0x90,
        ProgramChange = 0xC0
    }

    /// <summary>
    /// General MIDI program numbers, counted from 0.
    /// </summary>
    public enum GeneralMidiInstrument {
        Violin = 40
    }

    /// <summary>
    /// A status byte (command and channel) and its data bytes.
    /// </summary>
    public class ChannelMessage {

        internal int status;
        internal int[] data;

        public ChannelMessage(ChannelCommand command, int midiChannel, params int[] data) {
            status = (int) command | midiChannel;
            this.data = data;
        }

    }

    public class OutputDevice : IDisposable {

        static int deviceCount = 2;
        int deviceId;
        bool closed;

        public OutputDevice(int deviceId) {
            if (deviceId < 0 || deviceId >= deviceCount) {
                throw new ArgumentOutOfRangeException("deviceId");
            }
            this.deviceId = deviceId;
        }

        /// <summary>
        /// Two stand-in devices, 0 and 1, unless a test sets another count.
        /// </summary>
        public static int DeviceCount {
            get { return deviceCount; }
            set { deviceCount = value; }
        }

        public int DeviceID {
            get { return deviceId; }
        }

        public void Send(ChannelMessage message) {
            if (closed) {
                throw new ObjectDisposedException("OutputDevice");
            }
            Console.WriteLine("device {0}: {1} channel {2} {3}", deviceId, (ChannelCommand) (message.status & 0xF0),
                message.status & 0x0F, string.Join(" ", message.data));
        }

        public void Close() {
            closed = true;
        }

        public void Dispose() {
            Close();
        }

    }

}
