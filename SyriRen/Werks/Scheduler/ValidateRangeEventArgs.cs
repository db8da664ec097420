/*
 * Gives handlers a proposed value together with the current start and end of a range, and collects
 * their verdict in IsValid.
 */
#region Using Directives

using System;

#endregion

namespace SyriRen.Werks.Scheduler
{
    public class ValidateRangeEventArgs<T> : EventArgs
    {
        private bool _isValid;
        public ValidateRangeEventArgs(T value, bool isStart, T start, T end)
        {
            // Starts as valid, so the value is accepted unless some handler rejects it.
            _isValid = true;

            IsStart = isStart;
            NewValue = value;
            StartValue = start;
            EndValue = end;
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                // The setter ANDs the new value in, so once any handler sets false the result
                // stays false, and a later true cannot undo it.
                _isValid &= value;
            }
        }

        public bool IsStart { get; private set; }
        public T NewValue { get; private set; }
        public T StartValue { get; private set; }
        public T EndValue { get; private set; }
    }
}
