/*
 * Checks Synth by sending the console to a StringWriter and comparing the lines the output devices
 * print with the expected messages. The constructor resets the device count to two and installs a
 * fresh writer before each test. Note-offs come later from another thread, so the note tests poll
 * Lines until the line count reaches what they expect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Sanford.Multimedia.Midi;
using Xunit;

namespace MidiSynthLib.Tests {
    /// <summary>
    /// Tests of Synth, read from what the stand-in devices write.
    /// </summary>
    public class SynthTests {

        StringWriter output = new StringWriter();

        public SynthTests() {
            OutputDevice.DeviceCount = 2;
            Console.SetOut(output);
        }

        /// <summary>
        /// The lines written so far, under the lock that Console.Out takes for each write.
        /// </summary>
        string[] Lines() {
            lock (Console.Out) {
                // RemoveEmptyEntries drops the empty piece after the final newline, so a writer
                // with nothing written gives zero lines.
                return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void ThrowsWithoutOutputDevices() {
            // With no devices, the parameterless constructor must fail with this exact message.
            OutputDevice.DeviceCount = 0;
            MidiSynthException error = Assert.Throws<MidiSynthException>(() => new Synth());
            Assert.Equal("No output devices were found!", error.Message);
        }

        [Fact]
        public void OutputDeviceIdSwitchesDeviceAndInvalidIdLeavesOldDeviceClosed() {
            using (Synth synth = new Synth()) {
                synth.OutputDeviceId = 1;
                synth.MidiProgram = 4;
                Assert.Equal(new[] { "device 1: ProgramChange channel 0 4" }, Lines());
                // Device 2 is out of range for a count of two. The next send then hits a closed
                // device, so the old device is closed even when the new id is rejected.
                Assert.Throws<ArgumentOutOfRangeException>(() => synth.OutputDeviceId = 2);
                Assert.Throws<ObjectDisposedException>(() => synth.MidiProgram = 5);
            }
        }

        [Fact]
        public void ProgramAndInstrumentSendProgramChangeThenStoreIt() {
            using (Synth synth = new Synth(1, 0)) {
                synth.MidiProgram = 5;
                synth.MidiInstrument = GeneralMidiInstrument.Violin;
                // Violin is General MIDI program 40, and the property reads back the last program
                // sent.
                Assert.Equal(new[] { "device 0: ProgramChange channel 1 5", "device 0: ProgramChange channel 1 40" }, Lines());
                Assert.Equal(40, synth.MidiProgram);
            }
        }

        [Fact]
        public void MidiChannelSendsStoredProgramOnNewChannel() {
            using (Synth synth = new Synth(0, 12)) {
                synth.MidiChannel = 9;
                Assert.Equal(new[] { "device 0: ProgramChange channel 9 12" }, Lines());
            }
        }

        [Fact]
        public void PlayNoteSendsNoteOnThenNoteOffAQuarterSecondLater() {
            using (Synth synth = new Synth(2, 0)) {
                synth.PlayNote(60, 100);
                Assert.True(SpinWait.SpinUntil(() => Lines().Length > 0, 5000));
                // Timing starts at the note-on. The channel change in between must not move the
                // note-off, which still arrives on channel 2 at least 200 ms later.
                Stopwatch watch = Stopwatch.StartNew();
                synth.MidiChannel = 3;
                Assert.True(SpinWait.SpinUntil(() => Lines().Length == 3, 5000));
                Assert.InRange(watch.ElapsedMilliseconds, 200, 5000);
                Assert.Equal(new[] { "device 0: NoteOn channel 2 60 100", "device 0: ProgramChange channel 3 0",
                    "device 0: NoteOff channel 2 60 0" }, Lines());
            }
        }

        [Fact]
        public void DisposeClosesDeviceAndProgramIsNotStoredUnsent() {
            Synth synth = new Synth(0, 3);
            synth.PlayNote(60, 100);
            synth.Dispose();
            // The wait outlasts the quarter-second note-off. The failed send must leave the stored
            // program at 3.
            Thread.Sleep(500);
            Assert.Throws<ObjectDisposedException>(() => synth.MidiProgram = 8);
            Assert.Equal(3, synth.MidiProgram);
        }

    }

}
