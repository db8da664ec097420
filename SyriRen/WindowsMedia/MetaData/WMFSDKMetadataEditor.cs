/*
 * Opens a Windows Media file through a COM metadata editor and reads, adds, changes and removes
 * header attributes, addressed by attribute name and stream number. OpenFile creates the editor
 * and keeps two interface views of it, one for opening with explicit access and sharing flags and
 * one for attribute work; every attribute method throws until a file is open. The typed
 * SetAttribute overloads encode a value into bytes and pass it to the general SetAttribute, which
 * looks the name up and then adds a new attribute or modifies the first match. The typed
 * GetAttribute overloads decode the first match returned by the array lookup, and WM/Picture
 * values are stored with their internal pointers turned into offsets so they can be decoded later.
 * Every operation takes the same lock, and CloseFile writes pending edits while Dispose and
 * CloseFileWithoutSavingChanges do not.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using SyriRen.Logging;
using System.Globalization;
using System.IO;
using SyriRen.WindowsMedia.Common;


namespace SyriRen.WindowsMedia.MetaData
{
    /// <summary>
    /// Holds at most one open file at a time; a second OpenFile fails until CloseFile,
    /// CloseFileWithoutSavingChanges or Dispose clears the editor.
    /// </summary>
    public class WMFSDKMetadataEditor:IDisposable
    {
        /// <summary>
        /// The COM editor object; null means no file is open, and every attribute method checks
        /// this field before doing any work.
        /// </summary>
        private IWMMetadataEditor MetadataEditor = null;
        /// <summary>
        /// Same COM object as MetadataEditor, cast to the interface that offers OpenEx with access
        /// and share flags.
        /// </summary>
        private IWMMetadataEditor2 MetadataEditor2 = null;
        /// <summary>
        /// Same COM object again, cast to the interface used for all attribute lookups, adds,
        /// changes and deletes; it is cleared together with MetadataEditor.
        /// </summary>
        private IWMHeaderInfo3 HeaderInfo3 = null;
        // Define the lockObject that is used to prevent multiple calls simultaneously
        private object Lock = new object();  
        /// <summary>
        /// May stay null; each logging site checks it, so errors are then only reported through
        /// return values.
        /// </summary>
        private ILog log;

        /// <summary>
        /// Opens nothing; OpenFile or one of its wrappers must be called before any attribute
        /// method.
        /// </summary>
        public WMFSDKMetadataEditor(ILog LogFile)
        {
            if(LogFile!=null)
            {
                log=LogFile;
            }
        }

        /// <summary>
        /// Opens for reading with read sharing, but ignores the bool result, so a failed open
        /// leaves the editor null and later attribute calls throw.
        /// </summary>
        public WMFSDKMetadataEditor(ILog LogFile,string FileNameToEdit)
        {
            if(LogFile!=null)
            {
                log=LogFile;
            }

            OpenFileForRead(FileNameToEdit); 
        }
        /// <summary>
        /// Passes the caller's flags straight to OpenFile; as with the read-only constructor, the
        /// success result is ignored.
        /// </summary>
        public WMFSDKMetadataEditor(ILog LogFile,string FileNameToEdit, SyriRen.WindowsMedia.Common.DesiredAccess desiredAccess, SyriRen.WindowsMedia.Common.ShareMode shareMode )
        {
            if(LogFile!=null)
            {
                log=LogFile;
            }

            OpenFile(FileNameToEdit,desiredAccess,shareMode); 
        
        }


        /// <summary>
        /// Runs only if Dispose was not called, and closes the file without flushing pending edits.
        /// </summary>
        ~WMFSDKMetadataEditor()
        {
            Dispose();
        }

        /// <summary>
        /// Exclusive read-write access with no sharing, so other openers of the same file fail
        /// while it stays open.
        /// </summary>
        public bool OpenFileForReadWrite(string pwszInFile)
        {
            return OpenFile(pwszInFile, DesiredAccess.GENERIC_READ | DesiredAccess.GENERIC_WRITE, ShareMode.FILE_SHARE_NONE);
        }
        /// <summary>
        /// Read-only access that still lets others read the file at the same time.
        /// </summary>
        public bool OpenFileForRead(string pwszInFile)
        {
            return OpenFile(pwszInFile, DesiredAccess.GENERIC_READ, ShareMode.FILE_SHARE_READ);
        }
        /// <summary>
        /// Returns false when a file is already open or when creating or opening fails; the enum
        /// flags are cast to uint and passed unchanged to OpenEx.
        /// </summary>
        public bool OpenFile(string pwszInFile, DesiredAccess desiredAccess,ShareMode shareMode)
        {
            lock (Lock) 
            {
                // Refuses to replace an open editor, so the earlier file is neither closed nor
                // flushed by a second open.
                if (MetadataEditor != null)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        MetadataEditor = WMFSDKFunctions.CreateEditor();
                        // Both casts query the same COM object for another interface; an
                        // InvalidCastException here is not a COMException and is not caught below.
                        this.MetadataEditor2 = (IWMMetadataEditor2)this.MetadataEditor;
                        MetadataEditor2.OpenEx(pwszInFile, (uint)desiredAccess, (uint)shareMode);
                        HeaderInfo3 = (IWMHeaderInfo3)MetadataEditor;
                    }
                    catch (COMException e)
                    {
                        if (log != null)
                        {
                            log.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception in {0}, pwszInFile: {1}, desiredAccess {2}, shareMode {3}, exception: {4}", System.Reflection.MethodBase.GetCurrentMethod().Name, pwszInFile, desiredAccess, shareMode, e));
                        }
                        // Closes the half-opened editor on failure; any exception from Close is
                        // swallowed, including the one raised when creation itself failed and the
                        // field is still null.
                        try
                        {
                            MetadataEditor.Close();
                        }
                        catch (Exception) { }
                        // Clearing both fields lets a later OpenFile call try again.
                        MetadataEditor = null;
                        HeaderInfo3 = null;
                        return false;
                    }
                    return true;
                }
            }
        }
        /// <summary>
        /// Safe to call with nothing open; the fields are cleared whether or not Flush or Close
        /// threw.
        /// </summary>
        public void CloseFile()
        {
            lock (Lock) 
            {
                if (MetadataEditor != null)
                {
                    try
                    {
                        // Flush writes the pending attribute edits to the file before Close
                        // releases it; this order is the only difference from
                        // CloseFileWithoutSavingChanges.
                        MetadataEditor.Flush();
                        MetadataEditor.Close();
                    }
                    catch (COMException e)
                    {
                        if (log != null)
                        {
                            log.Write(LogLevel.Error, e.ToString());
                        }
                    }
                }
                MetadataEditor = null;
                HeaderInfo3 = null;
            }
        }
        /// <summary>
        /// Skips Flush, so edits made since opening are not written by this call.
        /// </summary>
        public void CloseFileWithoutSavingChanges()
        {
            lock (Lock) 
            {
                if (MetadataEditor != null)
                {
                    try
                    {
                        MetadataEditor.Close();
                    }
                    catch (COMException e)
                    {
                        if (log != null)
                        {
                            log.Write(LogLevel.Error, e.ToString());
                        }
                    }
                }
                // Cleared even when Close threw, so the object can open another file afterwards.
                MetadataEditor = null;
                HeaderInfo3 = null;
            }
        }

        /// <summary>
        /// Disposing discards unflushed edits; call CloseFile first to keep them. Repeated calls do
        /// nothing, because the editor is already null.
        /// </summary>
        public void Dispose()
        {
            CloseFileWithoutSavingChanges();
            // Stops the finalizer from closing the file a second time.
            GC.SuppressFinalize(this);
        }

        public bool SetAttribute(string AttributeName, string AttributeValue)
        {
            // Strings are stored as UTF-16 little-endian bytes; for example "Hi" becomes 48 00 69
            // 00, with no terminating null added.
            Encoding encoding = Encoding.Unicode;
            WMFSDKAttribute attribute;
            // A null or empty value is written as a single null character, the two bytes 00 00,
            // which the string getter trims back to an empty string.
            if (string.IsNullOrEmpty(AttributeValue))
            {
                attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_STRING, 0, encoding.GetBytes('\0'.ToString()), 0);
            }
            else
            {
                attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_STRING, 0, encoding.GetBytes(AttributeValue), 0);
            }
            return SetAttribute(attribute);
        }
        /// <summary>
        /// BitConverter uses machine byte order, little-endian on x86 and x64, so 5 is stored as 05
        /// 00.
        /// </summary>
        public bool SetAttribute(string AttributeName, ushort AttributeValue)
        {
            WMFSDKAttribute attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_WORD, 0, BitConverter.GetBytes(AttributeValue), 0);
            return SetAttribute(attribute);
        }
        /// <summary>
        /// Four bytes in machine order; for example 1 is stored as 01 00 00 00.
        /// </summary>
        public bool SetAttribute(string AttributeName, uint AttributeValue)
        {
            WMFSDKAttribute attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_DWORD, 0, BitConverter.GetBytes(AttributeValue), 0);
            return SetAttribute(attribute);
        }
        /// <summary>
        /// Eight bytes in machine order, stored as a QWORD attribute.
        /// </summary>
        public bool SetAttribute(string AttributeName, ulong AttributeValue)
        {
            WMFSDKAttribute attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_QWORD, 0, BitConverter.GetBytes(AttributeValue), 0);
            return SetAttribute(attribute);

        }
        /// <summary>
        /// The array is stored as is, with no copy and no encoding step.
        /// </summary>
        public bool SetAttribute(string AttributeName, byte[] AttributeValue)
        {
            WMFSDKAttribute attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_BINARY, 0, AttributeValue, 0);
            return SetAttribute(attribute);
        }
        /// <summary>
        /// ToByteArray gives the 16-byte layout that new Guid(byte[]) in the getter turns back into
        /// the same Guid.
        /// </summary>
        public bool SetAttribute(string AttributeName, Guid AttributeValue)
        {
            WMFSDKAttribute attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_GUID, 0, AttributeValue.ToByteArray(), 0);
            return SetAttribute(attribute);
        }
        public bool SetAttribute(string AttributeName, bool AttributeValue)
        {
            //Have to convert bool to a DWORD value.  

            int sizeWord = 4;
            // Convert.ToUInt32 maps true to 1 and false to 0, so the stored DWORD is 01 00 00 00
            // or 00 00 00 00.
            uint[] TempUint = new uint[] { Convert.ToUInt32(AttributeValue) };
            //Makes sure True = 1.  False is set to 0.  
            if (TempUint[0] != 0)
            {
                TempUint[0] = 1;
            }
            byte[] AttributeValueInBytes = new byte[sizeWord];
            // Copies the four bytes of the uint into the byte array in machine order, giving the
            // DWORD layout expected for the bool type.
            Buffer.BlockCopy(TempUint, 0, AttributeValueInBytes, 0, sizeWord); //Convert UInt 32 to byte
            WMFSDKAttribute attribute = new WMFSDKAttribute(0, AttributeName, WMT_ATTR_DATATYPE.WMT_TYPE_BOOL, 0, AttributeValueInBytes, 0);
            return SetAttribute(attribute);
        }

        /// <summary>
        /// Adds the attribute if no attribute of that name exists on the stream, otherwise changes
        /// the first match; the stream and language index come from the attribute, and the index it
        /// gives back is ignored. The nested GetAttribute and ModifyAttribute calls take the same
        /// lock, which the same thread can take again.
        /// </summary>
        public bool SetAttribute(WMFSDKAttribute Attribute)
        {
            lock (Lock) 
            {
                if (MetadataEditor == null)
                {
                    throw new Exception("A Windows Media file must be opened prior to calling AddAttribute");
                }

                try
                {
                    WMFSDKAttribute[] attrs;
                    // Determine if the attribute name exists.  
                    if (!GetAttribute(Attribute.attributeName, Attribute.streamNumber, out attrs))
                    {
                        // The attribute name doesn't exist; add a new one
                        ushort index = 0;
                        // The length comes from the byte array, so a string value is written
                        // without a trailing null unless it was empty.
                        HeaderInfo3.AddAttribute(Attribute.streamNumber,
                                                         Attribute.attributeName,
                                                         out index,
                                                         Attribute.attributeType,
                                                         Attribute.languageIndex,
                                                         Attribute.attributeValue,
                                                         (uint)Attribute.attributeValue.Length);

                    }
                    else
                    {
                        // The attribute name does exist; modify it.
                        return ModifyAttribute(Attribute);
                    }
                    return true;

                }
                catch (COMException x)
                {
                    // Only COM errors become a false return; the not-open case above throws
                    // instead.
                    if (log != null)
                    {
                        log.Write(LogLevel.Error, x.ToString());
                    }
                    return false;
                }
            }
        }


        /// <summary>
        /// Reads the WM/Picture binary value, which the byte[] lookup returns with its pointers
        /// already turned into offsets, and decodes it; the byte[] getter throws FormatException if
        /// the value is not binary.
        /// </summary>
        public bool GetAttribute(ushort StreamNumber, out WM_PICTURE Value)
        {
            Value = null;
            byte[] picture;
            if (GetAttribute("WM/Picture", 0, out picture))
            {
                ConvertByteArrayToWMPICTURE(picture, out Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a packed WM_PICTURE with no padding, where P is the pointer size: MIME pointer at
        /// 0, type byte at P, description pointer at P+1, 4-byte length at 2P+1 and data pointer at
        /// 2P+5. On a 64-bit process these are offsets 0, 8, 9, 17 and 21.
        /// </summary>
        private void ConvertByteArrayToWMPICTURE(byte[] array, out WM_PICTURE picture)
        {
            picture = new WM_PICTURE();
            // Default values, kept only if the pointer size is neither 4 nor 8.
            picture.MIMEType = "Unknown";
            picture.pictureType = WM_PICTURE_TYPE.NotListed;
            picture.description = "";

            MemoryStream ms = new MemoryStream(array);
            BinaryReader br = new BinaryReader(ms);
            // The pointers were kept as offsets into the value when it was read (see the WM/Picture
            // case there); they are followed where the value lies now, pinned until the end.
            GCHandle pinned = GCHandle.Alloc(array, GCHandleType.Pinned);
            // Turns an offset back into an address inside the pinned array, with 0 meaning no
            // pointer; for example, an array pinned at 0x1000 and an offset of 29 give 0x101D.
            Func<long, IntPtr> address = offset => offset == 0 ? IntPtr.Zero : new IntPtr(pinned.AddrOfPinnedObject().ToInt64() + offset);
     
            // The width of each pointer field matches the process, so a value is decoded correctly
            // only by a process with the same pointer size as the one that read it.
            switch (IntPtr.Size)
            {
                case 4:
                    // A zero offset gives IntPtr.Zero, and PtrToStringUni then returns null rather
                    // than an empty string.
                    picture.MIMEType = Marshal.PtrToStringUni(address(br.ReadInt32()));
                    break;
                case 8:
                    picture.MIMEType = Marshal.PtrToStringUni(address(br.ReadInt64()));
                    break;
                default: break;
            }

            byte typeb=br.ReadByte();
            try
            {
                // The byte is cast directly, so values with no named enum member are kept as their
                // number.
                picture.pictureType = (WM_PICTURE_TYPE)typeb;
            }
            catch { }

            switch (IntPtr.Size)
            {
                case 4:
                    picture.description = Marshal.PtrToStringUni(address(br.ReadInt32()));
                    break;
                case 8:
                    picture.description = Marshal.PtrToStringUni(address(br.ReadInt64()));
                    break;
                default: break;

            }
            // Read as a signed 32-bit value and stored unsigned; it sets both the size of the new
            // buffer and the number of bytes copied.
            picture.dataLen = (uint)br.ReadInt32();
            picture.data = new byte[picture.dataLen];
            switch (IntPtr.Size)
            {
                case 4:
                    // Copies the image bytes out of the pinned array at the stored data offset
                    // into a separate buffer.
                    Marshal.Copy(address(br.ReadInt32()),picture.data,0,(int)picture.dataLen);
                    break;
                case 8:
                    Marshal.Copy(address(br.ReadInt64()), picture.data, 0, (int)picture.dataLen);
                    break;
                default: break;
            }
            // Freed only after every address has been used, because the array may move once it is
            // unpinned.
            pinned.Free();
            br.Close();
            ms.Close();

        }

        #region  Get Attributes
        /// <summary>
        /// Uses only the first attribute with this name on the stream; returns false when none is
        /// found, but throws FormatException when the type is not a string.
        /// </summary>
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out string Value)
        {
            Value = null;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_STRING)
                {
                    Encoding encoding = Encoding.Unicode;
                    Value = encoding.GetString(attrs[0].attributeValue);
                    // Strips one trailing null, so the bytes 48 00 69 00 00 00 decode to "Hi\0"
                    // and come back as "Hi".
                    if (Value.EndsWith("\0"))
                    {
                        Value = Value.Remove(Value.Length - 1);
                    }
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out ushort Value)
        {
            Value = 0;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_WORD)
                {
                    // Reads the first two bytes in machine order, matching how the ushort setter
                    // wrote them.
                    Value = BitConverter.ToUInt16(attrs[0].attributeValue, 0);
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out uint Value)
        {
            Value = 0;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_DWORD)
                {
                    // Reads the first four bytes, so 01 00 00 00 comes back as 1.
                    Value = BitConverter.ToUInt32(attrs[0].attributeValue, 0);
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out bool Value)
        {
            Value = false;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_BOOL)
                {
                    // BitConverter.ToBoolean reads only the first byte and treats any non-zero
                    // value as true.
                    Value = BitConverter.ToBoolean(attrs[0].attributeValue, 0);
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out ulong Value)
        {
            Value = 0;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_QWORD)
                {
                    // Reads eight bytes in machine order, the reverse of the ulong setter.
                    Value = BitConverter.ToUInt64(attrs[0].attributeValue, 0);
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out Guid Value)
        {
            Value = Guid.Empty;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_GUID)
                {
                    // The Guid constructor needs exactly 16 bytes and throws ArgumentException for
                    // any other length.
                    Value = new Guid(attrs[0].attributeValue);
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out byte[] Value)
        {
            Value = null;
            WMFSDKAttribute[] attrs;
            if (GetAttribute(AttributeName, StreamNumber, out attrs))
            {
                if (attrs[0].attributeType == WMT_ATTR_DATATYPE.WMT_TYPE_BINARY)
                {
                    // Returns the lookup's own array; for WM/Picture its pointer fields already
                    // hold offsets, not addresses.
                    Value = attrs[0].attributeValue;
                    return true;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Specified attribute is a {0} type; this method returns a {1} type.  Please use correct method.", attrs[0].attributeType, WMT_ATTR_DATATYPE.WMT_TYPE_STRING));
                }
            }
            return false;
        }
        /// <summary>
        /// Every other getter, the setter, ModifyAttribute and RemoveAttribute rely on this lookup.
        /// It returns false with a null array when nothing matches, and on a COM error it returns
        /// false while the array may already be allocated and partly filled.
        /// </summary>
        public bool GetAttribute(string AttributeName, ushort StreamNumber, out WMFSDKAttribute[] AttributesWithSpecifiedName)
        {
            lock (Lock) 
            {
                AttributesWithSpecifiedName = null;
                if (MetadataEditor == null)
                {
                    throw new Exception("A Windows Media file must be opened prior to calling GetAttribute");
                }
                try
                {
                    ushort AttributesFound = 0;
                    ushort index = 0;
                    ushort[] indices = null;


                    // First call with a null index buffer only reports how many attributes match,
                    // in AttributesFound.
                    HeaderInfo3.GetAttributeIndices(StreamNumber,
                                                     AttributeName,
                                                     ref index,
                                                     indices,
                                                     ref AttributesFound);
                    if (AttributesFound > 0)
                    {
                        indices = new ushort[AttributesFound];
                        AttributesWithSpecifiedName = new WMFSDKAttribute[AttributesFound];
                    }
                    else
                    {
                        return false;
                    }
                    // Second call fills the buffer sized from the first call's count.
                    HeaderInfo3.GetAttributeIndices(StreamNumber,
                                                     AttributeName,
                                                     ref index,
                                                     indices,
                                                     ref AttributesFound);
                    int count = 0;
                    foreach (ushort i in indices)
                    {
                        StringBuilder attributeName = null; //To determine Length
                        WMT_ATTR_DATATYPE attributeType = 0;
                        ushort language = 0;
                        byte[] attributeValue = null; //To determine length
                        ushort valueLength = 0;
                        uint attributeValueLength = 0;

                        // Sizing call: with null buffers it only reports the name length (in
                        // valueLength) and the value length in bytes.
                        HeaderInfo3.GetAttributeByIndexEx(StreamNumber,
                                                             i,
                                                              attributeName,
                                                             ref valueLength,
                                                             out attributeType,
                                                             out language,
                                                             attributeValue,
                                                             ref attributeValueLength);

                        // Buffers are sized from the first call so the second call can fill them.
                        attributeName = new StringBuilder((int)valueLength);
                        attributeValue = new byte[attributeValueLength];

                        // A WM/Picture value is a WM_PICTURE whose pointers point into the value itself,
                        // where it lies during the call; pinned, that place is known, and the pointers
                        // are kept as offsets into the value, which may move once unpinned.
                        GCHandle pinnedValue = GCHandle.Alloc(attributeValue, GCHandleType.Pinned);
                        HeaderInfo3.GetAttributeByIndexEx(StreamNumber,
                                                             i,
                                                             attributeName,
                                                             ref valueLength,
                                                             out attributeType,
                                                             out language,
                                                             attributeValue,
                                                             ref attributeValueLength);
                        // Exact, case-sensitive match on the requested name; values under any
                        // other name are left unchanged.
                        if (AttributeName == "WM/Picture")
                        {
                            IntPtr address = pinnedValue.AddrOfPinnedObject();
                            // The three pointer fields sit at 0, P+1 and 2P+5, with P the pointer
                            // size. For example, on 64-bit with the buffer at 0x2000 and a MIME
                            // pointer of 0x201D, the field becomes 0x1D, which is 29, while a zero
                            // pointer stays zero.
                            foreach (int field in new int[] { 0, IntPtr.Size + 1, 2 * IntPtr.Size + 5 })
                            {
                                long pointer = Marshal.ReadIntPtr(address, field).ToInt64();
                                Marshal.WriteIntPtr(address, field, new IntPtr(pointer == 0 ? 0 : pointer - address.ToInt64()));
                            }
                        }
                        pinnedValue.Free();
                        // Records the header index so ModifyAttribute and RemoveAttribute can
                        // address this exact instance.
                        AttributesWithSpecifiedName[count] = new WMFSDKAttribute(StreamNumber, attributeName.ToString(), attributeType, language, attributeValue, i);
                        count++;
                    }
                    return true;
                }
                catch (COMException e)
                {
                    if (log != null)
                    {
                        log.Write(LogLevel.Error, e.ToString());
                    }
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Changes only the first attribute with this name on the stream, looked up again here;
        /// returns false if none exists rather than adding one. The new data type is passed
        /// through, while the language index is always 0.
        /// </summary>
        public bool ModifyAttribute(WMFSDKAttribute Attribute)
        {
            lock (Lock) 
            {
                if (MetadataEditor == null)
                {
                    throw new Exception("A Windows Media file must be opened prior to calling ModifyAttribute");
                }

                try
                {
                    WMFSDKAttribute[] attrs;
                    if (GetAttribute(Attribute.attributeName, Attribute.streamNumber, out attrs))
                    {
                        // Uses the index from the fresh lookup, not the one stored in the passed
                        // attribute, which may be 0 from a typed setter.
                        HeaderInfo3.ModifyAttribute(Attribute.streamNumber,
                                                        attrs[0].attributeIndex,
                                                        Attribute.attributeType,
                                                        0,
                                                        Attribute.attributeValue,
                                                        (uint)Attribute.attributeValue.Length);
                        return true;
                    }
                }
                catch (COMException e)
                {
                    if (log != null)
                    {
                        log.Write(LogLevel.Error, e.ToString());
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Deletes only the first attribute with this name on the stream, so further ones with the
        /// same name stay; returns false when none is found.
        /// </summary>
        public bool RemoveAttribute(WMFSDKAttribute Attribute)
        {
            lock (Lock) 
            {
                if (MetadataEditor == null)
                {
                    throw new Exception("A Windows Media file must be opened prior to calling RemoveAttribute");
                }

                try
                {

                    WMFSDKAttribute[] attrs;
                    if (GetAttribute(Attribute.attributeName, Attribute.streamNumber, out attrs))
                    {
                        // The index comes from the fresh lookup, so the passed attribute only
                        // needs a correct name and stream number.
                        HeaderInfo3.DeleteAttribute(Attribute.streamNumber,
                                                        attrs[0].attributeIndex);
                        return true;
                    }
                }
                catch (COMException e)
                {
                    if (log != null)
                    {
                        log.Write(LogLevel.Error, e.ToString());
                    }
                    return false;
                }
                return false;
            }
        }

    }
}
