/*
 * Reads a user-account XML reply into an existing IUserInfo by walking the stream forward once.
 * ReadUserInfo finds the UserInfo element, steps past its start tag and hands off to
 * ReadUserInfoElement, which picks a helper by element name. The plain field helpers each consume
 * one whole element, so the dispatcher adds no Read after them. Location and OptIns get their own
 * loops, which end at the first end tag they meet. Every helper relies on the reader being left on
 * the node just after what it consumed.
 */
using System;
using System.Xml;
using SyriRen.Werks.Site;
using SyriRen.Werks.User;

namespace SyriRen.Werks.RemoteViewing
{
    /// <summary>
    /// Reads a user-account reply. The top-level elements must all be UserInfo.
    /// </summary>
    public class ReadGetUserInfoResponse : System.Xml.XmlTextReader
    {
        #region ctor
        /// <summary>
        /// Nothing is read from the stream here; parsing starts only when ReadUserInfo is called.
        /// </summary>
        public ReadGetUserInfoResponse(System.IO.Stream responseStream) : base(responseStream)
        {
        }
        #endregion
        #region private methods
        /// <summary>
        /// ReadUserInfoElement returns only at end of stream, so this loop's next Read returns
        /// false and at most one UserInfo body is processed. The XML declaration and whitespace are
        /// not elements, so they pass without throwing, but a wrapper element around UserInfo would
        /// throw.
        /// </summary>
        public void ReadUserInfo(IUserInfo userInfo)
        {
            while (Read())
            {
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "UserInfo")
                    {
                        // For an empty UserInfo element this moves past it, and the helper then
                        // scans whatever follows until end of stream.
                        Read();
                        ReadUserInfoElement(userInfo);
                    }
                    else
                    {
                        throw new Exception("Expected UserInfo element");
                    }
                }
            }
        }

        private void ReadUserInfoElement(IUserInfo userInfo)
        {
            // Runs until end of stream. Fields that are absent keep their prior values on
            // userInfo.
            while (!EOF)
            {
                // Non-element nodes, such as whitespace, text and the UserInfo end tag, fall
                // through to the single Read at the bottom.
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "UserId")
                    {
                        ReadUserIdElement(userInfo);
                    }
                    else if (Name == "UserName")
                    {
                        ReadUserNameElement(userInfo);
                    }
                    else if (Name == "LastName")
                    {
                        ReadLastNameElement(userInfo);
                    }
                    else if (Name == "FirstName")
                    {
                        ReadFirstNameElement(userInfo);
                    }
                    else if (Name == "Company")
                    {
                        ReadCompanyElement(userInfo);
                    }
                    else if (Name == "Culture")
                    {
                        ReadCultureElement(userInfo);
                    }
                    else if (Name == "Country")
                    {
                        ReadCountryElement(userInfo);
                    }
                    else if (Name == "Roles")
                    {
                        // Roles content is never parsed. For a non-empty element only its start
                        // tag is consumed, and the loop then meets its children as top-level
                        // fields. Children with unknown names are skipped.
                        if (IsEmptyElement)
                        {
                            Read();
                        }
                        else
                        {
                            Read();
                        }
                    }
                    else if (Name == "Location")
                    {
                        // An empty Location element has no end tag, so no child reader may start
                        // here.
                        if (IsEmptyElement)
                        {
                            Read();
                        }
                        else
                        {
                            // After this Read the helper starts on Location's first child. It
                            // returns only after consuming Location's own end tag, so the
                            // dispatcher resumes on the next sibling.
                            Read();
                            ReadLocationElement(userInfo);
                        }
                    }
                    else if (Name == "OptIns")
                    {
                        if (IsEmptyElement)
                        {
                            Read();
                        }
                        else
                        {
                            Read();
                            ReadOptInsElement(userInfo);
                        }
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
        /// ReadElementContentAsString returns an empty string for an element with no text, so an
        /// empty UserId overwrites the prior value with "" rather than keeping it. An element
        /// holding child elements makes it throw.
        /// </summary>
        private void ReadUserIdElement(IUserInfo userInfo)
        {
            string id = ReadElementContentAsString();
            userInfo.UserId = id;
        }

        private void ReadUserNameElement(IUserInfo userInfo)
        {
            string name = ReadElementContentAsString();
            userInfo.UserName = name;
        }

        private void ReadLastNameElement(IUserInfo userInfo)
        {
            string name = ReadElementContentAsString();
            userInfo.LastName = name;
        }
        private void ReadFirstNameElement(IUserInfo userInfo)
        {
            string name = ReadElementContentAsString();
            userInfo.FirstName = name;
        }
        private void ReadCompanyElement(IUserInfo userInfo)
        {
            string name = ReadElementContentAsString();
            userInfo.Company = name;
        }
        private void ReadCultureElement(IUserInfo userInfo)
        {
            string name = ReadElementContentAsString();
            userInfo.Culture = name;
        }
        private void ReadCountryElement(IUserInfo userInfo)
        {
            string name = ReadElementContentAsString();
            userInfo.Country = name;
        }

        /// <summary>
        /// Called just after the Location start tag. The first end tag met closes Location.
        /// </summary>
        private void ReadLocationElement(IUserInfo userInfo)
        {
            // Example: for <Location><LocationId>7</LocationId><Extra/></Location>, LocationId is
            // set to "7" and Extra is skipped. The Location end tag is then met, stepped past, and
            // the loop breaks.
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "LocationId")
                    {
                        // Only these two location fields are written. Absent ones keep their prior
                        // values.
                        userInfo.LocationId = ReadElementContentAsString();
                    }
                    else if (Name == "DisplayName")
                    {
                        userInfo.LocationDisplayName = ReadElementContentAsString();
                    }
                    else
                    {
                        ReadUnknownElement();
                    }

                    //no Read
                }
                else
                {
                    Read();
                }
            }
        }

        private void ReadOptInsElement(IUserInfo userInfo)
        {
            // Opt-ins are replaced by the reply's list. A non-UserOptInInfo child throws.
            userInfo.UserOptIns.Clear();

            // The first end tag met here closes OptIns, because each UserOptInInfo body consumes
            // its own end tag and an empty one is passed by a single Read.
            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "UserOptInInfo")
                    {
                        // An empty UserOptInInfo element holds no id, so it adds nothing.
                        if (IsEmptyElement)
                        {
                            Read();
                        }
                        else
                        {
                            Read();
                            ReadUserOptInInfoElement(userInfo);
                        }
                    }
                    else
                    {
                        // The exception leaves UserOptIns cleared and holding only the entries
                        // added before the bad child.
                        throw new Exception("Expected UserOptInInfo element");
                    }
                }
                else
                {
                    Read();
                }
            }
        }

        /// <summary>
        /// ReadElementContentAsBoolean also accepts 1 and 0, unlike the bool.Parse used elsewhere.
        /// </summary>
        private void ReadUserOptInInfoElement(IUserInfo userInfo)
        {
            // These defaults apply to each opt-in separately, because the helper is called once
            // per UserOptInInfo element.
            string optInId = "";
            bool optInValue = false;

            while (!EOF)
            {
                if (NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    Read();
                    break;
                }
                if (NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (Name == "OptInId")
                    {
                        optInId = ReadElementContentAsString();
                    }
                    else if (Name == "OptInValue")
                    {
                        // Text other than the four accepted forms throws and aborts the whole
                        // read.
                        optInValue = ReadElementContentAsBoolean();
                    }
                    else
                    {
                        ReadUnknownElement();
                    }

                    //no Read
                }
                else
                {
                    Read();
                }
            }

            // An entry without an id is dropped. A missing value defaults to false.
            if (!string.IsNullOrEmpty(optInId))
            {
                // Example: OptInId "news" with OptInValue "1" gives an entry of ("news", true). No
                // check for duplicates is made here, so two entries with the same id are both
                // passed to Add.
                var optInInfo = new UserOptInInfo(optInId, optInValue);

                userInfo.UserOptIns.Add(optInInfo);
            }
        }

        /// <summary>
        /// Skips the element the reader is on, with all of its children and its end tag.
        /// </summary>
        private void ReadUnknownElement()
        {
            Skip();
        }

        #endregion
    }
}
