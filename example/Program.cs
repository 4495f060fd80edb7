using System.Threading;
using MidiSynthLib;
using Sanford.Multimedia.Midi;

/// <summary>
/// Plays the MIDI note numbers given on the command line with a violin on channel 1.
/// </summary>
class Program {

    static void Main(string[] args) {
        using (Synth synth = new Synth(1, 0)) {
            synth.MidiInstrument = GeneralMidiInstrument.Violin;
            foreach (string note in args) {
                synth.PlayNote(int.Parse(note), 100);
            }
            // Waits for every note-off, however the pool runs the notes.
            Thread.Sleep(250 * (args.Length + 2));
        }
    }

}
