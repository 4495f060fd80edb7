/*
 * Holds a note number and velocity, set only in the constructor and carried as thread-pool work
 * item state by Synth.PlayNote.
 */
namespace MidiSynthLib {
    class MidiNote {

        int note;
        int velocity;

        internal MidiNote(int note, int velocity) {
            this.note = note;
            this.velocity = velocity;
        }

        internal int Note {
            get { return note; }
        }

        internal int Velocity {
            get { return velocity; }
        }

    }

}
