using System;
using System.Text;
using System.IO;
using System.Xml;
using SyriRen.Werks.Scheduler;

namespace SyriRen.Werks.RemoteViewing
{
    #region WriteUpdateScheduleRequest

    /// <summary>
    /// Writes the HTTP Post request XML to update a schedule.
    /// </summary>
    public class WriteUpdateScheduleRequest : XmlTextWriter
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteUpdateScheduleRequest"/> class.
        /// </summary>
        /// <param name="requestStream">The request stream.</param>
        public WriteUpdateScheduleRequest(Stream requestStream)
            : base(requestStream, Encoding.UTF8)
        {
            // Disables indentation so the request body has no whitespace between elements.
            this.Formatting = Formatting.None;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Writes the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        public void WriteSchedule(ScheduleInfo schedule)
        {
            // Element order here is the order the receiving end sees: Name, Id, IsEditable, then
            // Spans.
            WriteStartDocument();
            WriteStartElement("Schedule");
            WriteName(schedule.Name);
            WriteId(schedule.ID);
            // bool.ToString gives "True" or "False". Lowercasing it gives the XML form "true" or
            // "false".
            WriteScheduleEditable(schedule.IsEditable.ToString().ToLower());
            WriteSpans(schedule.Spans);
            WriteEndElement();
            WriteEndDocument();
            // The writer is flushed but not closed, so the caller still owns requestStream and
            // must close it.
            Flush();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Writes the name.
        /// </summary>
        /// <param name="name">The name.</param>
        private void WriteName(string name)
        {
            WriteStartElement("Name");
            WriteValue(name);
            WriteEndElement();
        }

        /// <summary>
        /// Writes the id.
        /// </summary>
        /// <param name="id">The id.</param>
        private void WriteId(Guid id)
        {
            WriteStartElement("Id");
            // Guid.ToString() with no format gives the hyphenated 36-character form.
            WriteValue(id.ToString());
            WriteEndElement();
        }

        /// <summary>
        /// Writes the schedule editable.
        /// </summary>
        /// <param name="editable">if set to <c>true</c> [editable].</param>
        private void WriteScheduleEditable(string editable)
        {
            WriteStartElement("IsEditable");
            WriteValue(editable);
            WriteEndElement();
        }
        /// <summary>
        /// Writes the spans.
        /// </summary>
        /// <param name="spans">The spans.</param>
        private void WriteSpans(SpanCollection  spans)
        {
            WriteStartElement("Spans");
            // An empty span collection still writes an empty Spans element.
            foreach (ScheduleSpanInfo span in spans)
            {
                WriteSpan(span);
            }
            WriteEndElement();
        }
        /// <summary>
        /// Writes the span.
        /// </summary>
        /// <param name="span">The span.</param>
        private void WriteSpan(ScheduleSpanInfo span)
        {
            WriteStartElement("Span");
            WriteSpanStart(span.Start);
            WriteSpanStop(span.Stop);
            WriteEndElement();
        }
        /// <summary>
        /// Writes the span start.
        /// </summary>
        /// <param name="start">The start.</param>
        private void WriteSpanStart(int start)
        {
            WriteStartElement("Start");
            // Writes the int in invariant form, for example 90 becomes "90".
            WriteValue(start);
            WriteEndElement();
        }
        /// <summary>
        /// Writes the span stop.
        /// </summary>
        /// <param name="stop">The stop.</param>
        private void WriteSpanStop(int stop)
        {
            WriteStartElement("Stop");
            WriteValue(stop);
            WriteEndElement();
        }
        #endregion
    }

    #endregion
}
