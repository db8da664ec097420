/*
 * Parses a client message XML response into a ClientMessageInfo and supplies a randomized, growing
 * retry delay. The reader expects ClientMessage elements and fills the target object from their
 * child elements, skipping unknown children. A malformed ID, boolean or integer makes the parse
 * throw. RandomizedRetryInterval returns the minimum for the first few calls, then random values
 * around an interval that grows up to a cap until Reset.
 */
using System;
using System.IO;
using System.Xml;
using SyriRen.Werks.ClientMessage;

namespace SyriRen.Werks.RemoteViewing
{
    public class ReadGetClientMessageResponse : XmlTextReader
    {
        public ReadGetClientMessageResponse(Stream responseStream)
            : base(responseStream)
        {
        }


        public void ReadClientMessageInfo(ClientMessageInfo clientMessageInfo)
        {
            // Any element other than ClientMessage at this level throws, including a differently
            // named root; a second ClientMessage element writes over the same object's fields.
            while (Read())
            {
                if (NodeType == XmlNodeType.Element)
                {
                    if (Name == "ClientMessage")
                    {
                        // Moves past the ClientMessage start tag so ReadMessageInfo begins on its
                        // first child or whitespace node.
                        Read();
                        ReadMessageInfo(clientMessageInfo);
                    }
                    else
                    {
                        throw new Exception("Expected ClientMessage element");
                    }
                }
            }
        }


        private void ReadMessageInfo(ClientMessageInfo clientMessageInfo)
        {
            // The ReadElementContentAs calls in the branches move past each child element, so only
            // non-element nodes need an explicit Read here.
            while (!EOF)
            {
                // The first end tag reached here belongs to ClientMessage, because children are
                // consumed whole.
                if (NodeType == XmlNodeType.EndElement)
                {
                    Read();
                    return;
                }
                else if (NodeType == XmlNodeType.Element)
                {

                    if (Name == "MessageId")
                    {
                        ReadIdElement(clientMessageInfo);

                    }
                    else if (Name == "Culture")
                    {
                        ReadCultureElement(clientMessageInfo);

                    }
                    else if (Name == "Title")
                    {
                        ReadTitleElement(clientMessageInfo);

                    }
                    else if (Name == "Text")
                    {
                        ReadTextElement(clientMessageInfo);

                    }

                    else if (Name == "Severity")
                    {
                        ReadSeverityElement(clientMessageInfo);
                    }
                    else if (Name == "MoreInfoUrl")
                    {
                        ReadURLElement(clientMessageInfo);
                    }
                    else if (Name == "CanIgnore")
                    {
                        ReadCanIgnoreElement(clientMessageInfo);
                    }
                    else if (Name == "RecheckAfter")
                    {
                        ReadRecheckAfterElement(clientMessageInfo);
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

        private void ReadIdElement(ClientMessageInfo clientMessageInfo)
        {
            var idString = ReadElementContentAsString();
            // Throws FormatException when the text is not a valid GUID, and that ends the whole
            // parse.
            clientMessageInfo.ID = new Guid(idString);

        }

        private void ReadTitleElement(ClientMessageInfo clientMessageInfo)
        {
            clientMessageInfo.Title = ReadElementContentAsString();


        }

        private void ReadTextElement(ClientMessageInfo clientMessageInfo)
        {
            clientMessageInfo.Text = ReadElementContentAsString();


        }

        private void ReadURLElement(ClientMessageInfo clientMessageInfo)
        {
            clientMessageInfo.URL = ReadElementContentAsString();


        }

        private void ReadCultureElement(ClientMessageInfo clientMessageInfo)
        {
            clientMessageInfo.Culture = ReadElementContentAsString();


        }

        private void ReadSeverityElement(ClientMessageInfo clientMessageInfo)
        {


            clientMessageInfo.Severity = ReadElementContentAsString();


        }
        private void ReadCanIgnoreElement(ClientMessageInfo clientMessageInfo)
        {

            var canIgnoreString = ReadElementContentAsString();

            // bool.Parse accepts only true or false, ignoring case and surrounding whitespace;
            // anything else throws.
            clientMessageInfo.CanIgnore = (bool.Parse(canIgnoreString));


        }
        private void ReadRecheckAfterElement(ClientMessageInfo clientMessageInfo)
        {

            // Throws when the content is not a valid xs:int.
            clientMessageInfo.RecheckAfter = ReadElementContentAsInt();

        }

        /// <summary>
        /// Skips the element the reader is on and everything inside it, and stops after the
        /// matching end tag or a self-closing tag.
        /// </summary>
        private void ReadUnknownElement()
        {
            Skip();
        }

    }

    /// <summary>
    /// Produces retry delays that grow geometrically and are spread randomly around the current
    /// interval.
    /// </summary>
    internal class RandomizedRetryInterval
    {
        private uint _minimum;
        private uint _maximum;
        private double _growthRate = 2.0;
        private uint _currentInterval;
        private double _percentRandomizedWindow;
        private uint _intervalCounter = 1;

        public RandomizedRetryInterval(uint minimum, uint maximum, double growthRate, double percentRandomWindow, uint beginGrowingAfterNIntervals)
        {
            _minimum = minimum;
            _maximum = maximum;
            _growthRate = growthRate;
            _percentRandomizedWindow = percentRandomWindow;
            _beginGrowingAfterNIntervals = beginGrowingAfterNIntervals;
            _intervalCounter = 1;

            _currentInterval = _minimum;
        }

        System.Random random = new Random();
        private uint _beginGrowingAfterNIntervals = 1;

        public uint GetNextInterval()
        {
            // The counter is compared before it increments, so with beginGrowingAfterNIntervals 3
            // the first two calls return the minimum and the third call starts randomizing.
            if (_intervalCounter++ < _beginGrowingAfterNIntervals)
            {
                return _minimum;
            }


            // With current 1000 and window 0.2 the spread is 200, so min is 800 and the result is
            // 800 to 1199, since Random.Next excludes its bound.
            var min = _currentInterval - (uint)(_currentInterval * _percentRandomizedWindow);
            var retVal = min + (uint)random.Next((int)(_currentInterval * _percentRandomizedWindow * 2));

            // Growth applies after the value is picked, so the first randomized delay centres on
            // the minimum; with growth 2 and maximum 5000, the intervals run 1000, 2000, 4000 and
            // then 5000.
            _currentInterval = (uint)(_currentInterval * _growthRate);
            if (_currentInterval > _maximum)
            {
                _currentInterval = _maximum;
            }


            return retVal;
        }

        /// <summary>
        /// Returns to the initial state, so the next calls again give the minimum before growth
        /// resumes.
        /// </summary>
        public void Reset()
        {
            _currentInterval = _minimum;
            _intervalCounter = 1;
        }
    }

}
