/*
 * Event payload that carries a key's text to key-related event handlers.
 */
using System;

namespace Monetization
{
    public class KeyChangedEventArgs : EventArgs
    {
        public KeyChangedEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
