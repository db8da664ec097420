/*
 * Parses schedule replies from a stream, either a Schedules list into a ScheduleCollection or a
 * single Schedule into a given ScheduleInfo. Each schedule carries a name, a Guid id, an editable
 * flag and a list of spans with integer Start and Stop values. Lists are cleared before they are
 * filled. Every helper is entered past its start tag and leaves the reader past its end tag, so
 * the caller's loop goes on from the next node.
 */
using System;
using System.Xml;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.Scheduler;

namespace SyriRen.Werks.RemoteViewing
{
    public class ReadGetSchedulesResponse : System.Xml.XmlTextReader
    {
        #region ctor

        public ReadGetSchedulesResponse(System.IO.Stream responseStream)
            : base(responseStream)
        {
        }
        #endregion

        #region private methods
        public void ReadSchedules(ScheduleCollection schedules)
        {
            // The first element must be Schedules; any other element at this point throws.
            while (Read())
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Schedules")
                    {
                         // Steps past the Schedules start tag so the helper begins on the first
                         // child or on whitespace.
                         Read();
                         ReadSchedulesElement(schedules);
                    }
                    else
                    {
                        throw new Exception("Expected Schedules element");
                    }
                }
            }
        }

        /// <summary>
        /// Fills the one ScheduleInfo passed in; the first element must be Schedule.
        /// </summary>
        public void ReadSchedule(ScheduleInfo schedule)
        {
            while (Read())
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Schedule")
                    {
                        Read();
                        ReadScheduleElement(schedule);
                    }
                    else
                    {
                        throw new Exception("Expected Schedule element");
                    }
                }
            }
        }

        private void ReadSchedulesElement(ScheduleCollection schedules)
        {
            // Clearing first makes the reply replace the whole collection.
            schedules.Clear();

            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Schedule")
                    {
                        // Each Schedule gets a new ScheduleInfo, which is added only after its end
                        // tag has been read.
                        Read();
                        var scheduleInfo = new ScheduleInfo();
                        ReadScheduleElement(scheduleInfo);
                        schedules.Add(scheduleInfo);
                    }
                    else
                    {
                        // Any child other than Schedule throws.
                        throw new Exception("Expected Schedule element");
                    }
                }
                else
                {
                    Read();
                }
            }
        }

        private void ReadScheduleElement(ScheduleInfo scheduleInfo)
        {
            // Children may come in any order. Each one consumes its own end tag, so the first end
            // tag met closes the Schedule.
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Name")
                    {
                        ReadNameElement(scheduleInfo);
                    }
                    else if (Name == "Id")
                    {
                        ReadIdElement(scheduleInfo);
                    }
                    else
                    {
                        if (Name == "IsEditable")
                        {
                            ReadIsEditableElement(scheduleInfo);
                        }
                        else
                        {
                            if (Name == "Spans")
                            {
                                // An empty Spans element is stepped over and leaves the existing
                                // spans unchanged.
                                if (IsEmptyElement)
                                {
                                    Read();
                                }
                                else
                                {
                                    Read();
                                    ReadSpansElement(scheduleInfo.Spans);
                                }
                            }

                            else
                            {
                                ReadUnknownElement();
                            }
                        }

                    }

                    //no Read
                }
                else
                {
                    Read();
                }
            }
        }


        private void ReadNameElement(ScheduleInfo scheduleInfo)
        {
            scheduleInfo.Name = ReadElementContentAsString();
        }

        private void ReadIdElement(ScheduleInfo scheduleInfo)
        {
            string value = ReadElementContentAsString();
            // new Guid throws FormatException when the text is not in a Guid format.
            scheduleInfo.ID = new Guid(value);
        }

        private void ReadIsEditableElement(ScheduleInfo scheduleInfo)
        {
            string value = ReadElementContentAsString();
            // bool.Parse accepts true or false in any letter case; other text throws
            // FormatException.
            scheduleInfo.IsEditable = bool.Parse(value);
        }

        private void ReadSpansElement(SpanCollection spans)
        {
            // Clearing first makes the reply replace the schedule's spans.
            spans.Clear();

            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "Span")
                    {
                        
                        // An empty Span element has no end tag for ReadSpanElement to stop at, so
                        // it is stepped over and adds no span.
                        if (IsEmptyElement)
                        {
                            Read();
                        }
                        else
                        {
                            Read();
                            // The span is added only after its content and end tag have been read.
                            ScheduleSpanInfo scheduleSpanInfo = new ScheduleSpanInfo();
                            ReadSpanElement(scheduleSpanInfo);
                            spans.Add(scheduleSpanInfo);
                        }
                    }
                    else
                    {
                        // Any child other than Span throws.
                        throw new Exception("Expected Span element");
                    }
                }
                else
                {
                    Read();
                }
            }
        }

        private void ReadSpanElement(ScheduleSpanInfo scheduleSpanInfo)
        {
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    // A Span missing Start or Stop keeps the value a new ScheduleSpanInfo starts
                    // with; text that is not an integer throws.
                    if (Name == "Start")
                    {
                        scheduleSpanInfo.Start = ReadElementContentAsInt();
                    }
                    else if (Name == "Stop")
                    {
                        scheduleSpanInfo.Stop = ReadElementContentAsInt();
                    }
                    else
                    {
                        ReadUnknownElement();
                    }
                    
                }
                else
                {
                    Read();
                }
            }
        }


        /// <summary>
        /// Consumes the element the reader is on, together with all of its children, or past a
        /// self-closing element it is on.
        /// </summary>
        private void ReadUnknownElement()
        {
            Skip();
        }

        #endregion
    }
}
