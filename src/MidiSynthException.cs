/*
 * An exception whose Message returns the text given to its constructor rather than the base
 * message.
 */
using System;

namespace MidiSynthLib {
    public class MidiSynthException : Exception {

        string message;

        public MidiSynthException(string message) {
            this.message = message;
        }

        public override string Message {
            get { return message; }
        }

    }

}
