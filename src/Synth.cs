/*
 * Plays MIDI notes through output device 0, or a device chosen later through OutputDeviceId.
 * Setting the program, instrument or channel sends a ProgramChange message on the current channel.
 * PlayNote returns at once, and a thread-pool worker then sends NoteOn, waits 250 ms and sends
 * NoteOff. Dispose releases the device, and workers still sending then stop quietly on
 * ObjectDisposedException.
 */
using System;
using Sanford.Multimedia.Midi;
using System.Threading;

namespace MidiSynthLib {
    public class Synth : IDisposable {

        OutputDevice outDevice;
        int midiChannel;
        int midiProgram;

        public Synth() : this(0, 0) { }

        public Synth(int midiChannel, int midiProgram) {
            // Only device 0 is opened, so any count above zero is enough. With no devices,
            // construction fails with MidiSynthException.
            if (OutputDevice.DeviceCount == 0) {
                throw new MidiSynthException ("No output devices were found!");
            }
            outDevice = new OutputDevice(0);
            this.midiChannel = midiChannel;
            this.midiProgram = midiProgram;
        }

        public int OutputDeviceId {
            get { return outDevice.DeviceID; }
            // The old device is closed before the new one is opened, and the stored program is not
            // sent to the new device here.
            set { outDevice.Close(); outDevice = new OutputDevice(value); }
        }

        public int MidiProgram {
            get { return midiProgram; }
            set { if (SetProgram(value)) { midiProgram = value; } }
        }

        public GeneralMidiInstrument MidiInstrument {
            get { return (GeneralMidiInstrument) midiProgram; }
            set { if (SetProgram((int) value)) { midiProgram = (int) value; } }
        }

        bool SetProgram(int program) {
            bool ret = false;
            if (outDevice != null) {
                outDevice.Send(new ChannelMessage(ChannelCommand.ProgramChange, midiChannel, program));
                ret = true;
            }
            return ret;
        }

        public int MidiChannel {
            get { return midiChannel; }
            // Resends the stored program so that the new channel keeps the same instrument.
            set { midiChannel = value; SetProgram(midiProgram); }
        }

        public void PlayNote(int note, int velocity) {
            ThreadPool.QueueUserWorkItem(new WaitCallback(InternalPlayNote), new MidiNote(note, velocity));
        }

        void InternalPlayNote(object state) {
            MidiNote midiNote = (MidiNote)state;
            // The channel is read once, so NoteOff goes to the same channel as NoteOn even if
            // MidiChannel changes during the sleep.
            int channel = midiChannel;
            if (outDevice != null) {
                try {
                    outDevice.Send(new ChannelMessage(ChannelCommand.NoteOn, channel, midiNote.Note, midiNote.Velocity));
                    Thread.Sleep(250);
                    outDevice.Send(new ChannelMessage(ChannelCommand.NoteOff, channel, midiNote.Note, 0));
                } catch (ObjectDisposedException) {
                    // Dispose or a device change closed the device.
                }
            }
        }

        public void Dispose()
        {
            if (outDevice != null) {
                outDevice.Dispose();
            }
        }
    }

}
