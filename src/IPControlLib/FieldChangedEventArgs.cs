/*
 * Carries the index of the field that changed and that field's text to event handlers; both are
 * plain settable values with no checks, starting at 0 and null.
 */
using System;

namespace VelreNex.IPControlLib
{
    public class FieldChangedEventArgs : EventArgs
    {
        #region "属性"

        private int _fieldIndex;
        public int FieldIndex
        {
            get
            {
                return _fieldIndex;
            }
            set
            {
                _fieldIndex = value;
            }
        }

        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        #endregion
    }
}
