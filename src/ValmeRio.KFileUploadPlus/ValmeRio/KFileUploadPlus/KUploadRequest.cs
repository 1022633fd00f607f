using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;

namespace ValmeRio.KFileUploadPlus
{
    /// <summary>
    /// The purpose of this class is to process upload request from browser.
    /// </summary>
    public sealed class KUploadRequest
    {

        private int _fileCount;
        private EntityBodyStream _request;
        private byte[] _reqBytes;
        private byte[] _boundary;
        private int _startIndex;
        private UploadModule _module;
        private KUploadedFileCollection _kFCol;
        private System.Text.Encoding _encoding;

        private int _bytesRead;

        private ArrayList _kFNCol = new ArrayList();

        //use 2 kb chunk of data to check with the req. stream

        private int _chunkLength = 2048;

        internal KUploadRequest(EntityBodyStream input, string absFileName, UploadModule modl, System.Text.Encoding enc)
        {
            _kFCol = null;

            _fileCount = 0;

            try
            {
                //get constructor parameters
                _module = modl;

                //get the chunk length per session
                _chunkLength = (int) _module.GetConfiguredBufferSize();

                //get default enc
                _encoding = enc;

                //get request stream
                _request = input;

                int len = (int) _request.Length;

                _reqBytes = new byte[_chunkLength];

                _bytesRead = _request.Read(_reqBytes, _startIndex, _chunkLength);

                int index; // some indexers
                int _boundindex;
                int _endIndex; // end index;

                int start = 00; //byte index for boundary marker

                //get the boundary length and store it , becuase calling function repeatedly is time consuming.
                 long blength = _IndexOf(start, StringResolver.ResolveString(570568544));


                _boundary = new byte[blength];

                //copy the boundary value to ref byte array.
                Array.Copy(_reqBytes, start, _boundary, 0, blength);
                //stream _boundary

                while (true)
                {
                    // we create the instance here becuase by this state
                    //we have saved the previous file object in _kFCol and reseting it just avoids it's checking                    
                    RequestDetails kFile = new RequestDetails();

                    // keeping the _request in memory greater than 700 bytes , resposible for getting the header info.
                    //bcoz for a given _request so much info needed is less than 700 bytes , so we always keep it above
                    //700 bytes.
                    if (_request.Position != _request.Length && start > 700)
                    {
                        // here we start to udpate the stucture
                        Array.Copy(_reqBytes, start, _reqBytes, 0, _bytesRead - start);
                        int carried = _bytesRead - start;
                        Array.Clear(_reqBytes, carried, _chunkLength - carried);
                        _bytesRead = _request.Read(_reqBytes, carried, _chunkLength - carried);

                        _bytesRead = _bytesRead + carried;
                        start = 0;
                    }

                    _boundindex = _IndexOf(start, StringResolver.ResolveString(570568568)); // here we start off , saving the index , i.e acting as middle                    
                    _startIndex = _IndexOf(_boundindex, StringResolver.ResolveString(570568450)) + 6; //this returns index for the first \r at a last portion
                    // then we add 6 to go beyond \n; in the enctype string length ; so now we have index (startindex)
                    //memory restricted to     _startIndex <-> _bytesRead                   
                    _endIndex = _IndexOf(_startIndex, StringResolver.ResolveString(570568478));

                    kFile.SetGUID(_encoding.GetString(_GetChunkedBytes(_startIndex, _endIndex - _startIndex)));

                    index = -1; // seting it to base value

                    index = _IndexOf(_endIndex, 4, StringResolver.ResolveString(570568470));

                    //we get hit , if we know where our file headers ends i.e the "\r\n\r\n"
                    if (index != -1)
                    {
                        //startindex is at \n\r , so add 10
                        //get the content displ, action,name etc 
                        _startIndex = index + 10;
                        int tempIndex = _IndexOf(_startIndex, StringResolver.ResolveString(570568486));
                        _endIndex = _IndexOf(_startIndex, tempIndex - _startIndex, StringResolver.ResolveString(570568478));

                        //IF FILE NAME IS THERE
                        if (_endIndex == -1)
                        {
                            //this is not a file preoperty
                            _endIndex = _startIndex;
                        }
                        else
                        {
                            kFile.FileName = _encoding.GetString(_GetChunkedBytes(_startIndex, _endIndex - _startIndex));
                        }
                        _startIndex = _IndexOf(_endIndex, StringResolver.ResolveString(570568511)) + 14;
                        //Content-Type:(1) (2)\ln(endindex)
                        _endIndex = _IndexOf(_startIndex, StringResolver.ResolveString(570568544));
                        kFile.ContentType = _encoding.GetString(_GetChunkedBytes(_startIndex, _endIndex - _startIndex));

                        _startIndex = _endIndex + 4; // just skip the two \r\n chars
                        //we got what we require
                        kFile.TempFileName = Path.GetFullPath(absFileName).Replace(Path.GetFileName(absFileName), string.Empty) +StringResolver.ResolveString(570568643)+
                                              Guid.NewGuid().ToString() + Path.GetFileName(absFileName);

                        if (kFile.FileName != string.Empty)
                        {
                            _fileCount++; //inc actual file count

                            modl.SetProgress(kFile.FileName);

                            //creaet common stream tempfile and save to temp file with guid+filename , 
                            //cmnstrms are also saved to temp file

                            // COMMON STREAMING FUNCTION;
                            kFile.ContentLength = blength = _StreamBody(kFile.TempFileName, _startIndex);
                            //for uplaod complete
                            kFile.ContentLength = kFile.ContentLength - 2;
                        }
                        //second wala for cmnstrms
                        else
                        {

                            //this is not a file , i.e uppload is a commom stream
                            //now decide the the end of this cmn stream by searching the boundary
                            blength = _startIndex + 2;
                        }

                        modl.SetProgress(string.Empty);

                        _endIndex = (int) blength - 2;

                        //if commmon variable , then go to start + 2

                        //the next file re-use the same mem
                        //mem structure _startindex <-> _bytesRead
                        if (kFile.FileName != string.Empty)
                        {
                            _endIndex = 0;
                        }
                    }
                    else
                    {
                        //this must for commmon stream;
                       _startIndex = _IndexOf(_boundindex, StringResolver.ResolveString(570568544)) + 4;
                        //this is the end bound of the commom stream
                        _endIndex = _IndexOf(_startIndex, _boundary) - 2;

                         kFile.SetContentString(_encoding.GetString(_GetChunkedBytes(_startIndex, _endIndex - _startIndex)));

                    }

                    if ((UploadState)modl.GetCurrentState() == (UploadState.Canceling) ||
                        (UploadState)modl.GetCurrentState() == (UploadState.Canceled))
                    {
                        break;
                    }
                    _kFNCol.Add(kFile);
                    start = _IndexOf(_endIndex, _boundary);

                    //top of the loop
                    if (_encoding.GetString(_GetChunkedBytes(start + unchecked(_boundary.Length), 2)) ==
                        StringResolver.ResolveString(570568667))
                    {
                        break;
                        //stop the loop and come out
                    }
                    if (_kFNCol.Count > 200)
                    {
                        throw new Exception(StringResolver.ResolveString(570568660));
                    }
                }

            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                if (_request != null)
                {
                    _request.Close();
                }
                GC.Collect();
            }            
        }

        //commmon routines.

        private string _GetValue(string _strKey)
        {
            foreach (RequestDetails _attribs in _kFNCol)
            {
                if (_attribs.GetGUID() == _strKey)
                {
                    return _attribs.GetContentString();
                }
            }
            return string.Empty;
        }

        internal byte[] RebuildBody()
        {
            string _Req = string.Empty;
            foreach (RequestDetails kFile in _kFNCol)
            {
                _Req = _Req + _encoding.GetString(_boundary) + StringResolver.ResolveString(570568698);
                _Req = _Req + kFile.GetGUID() + StringResolver.ResolveString(570568617);
                _Req = _Req + kFile.GetContentString() + StringResolver.ResolveString(570568486);
            }
            _Req = _Req + _encoding.GetString(_boundary) + StringResolver.ResolveString(570568613);
            return _encoding.GetBytes(_Req);
        }

        /// <summary>
        /// Gets fileCount
        /// </summary>
        public int FileCount
        {
            get { return _fileCount; }
        }

        private RequestDetails GetFileBuff(int index)
        {
            // this functions is only use to stripe out / investigate the arraylist object and
            //return the exact kfile object to KFile object.
            
            int ii = 0;
            if (index >= 0 && index <= FileCount)
            {
                foreach (RequestDetails satt in _kFNCol)
                {
                    if (satt.FileName != string.Empty && satt.FileName != null)
                    {
                        if (index == ii)
                        {
                            return satt;
                        }
                        ii++;
                    }
                }
            }
            return new RequestDetails(); //forcefully
        }


        /// <summary>
        /// returns the FileCollection of the objects which is of KUploadedFile , KUploadedFileCollection
        /// is a generic object which holds the file stream for each files , collected from the request 
        /// object.
        /// </summary>
        public KUploadedFileCollection FileCollection
        {
            get
            {

                if (_kFCol == null)
                {
                    //fill up the whole buffer
                    _kFCol = new KUploadedFileCollection();
                    //now save the files accordingly.

                    KUploadedFile kFile;

                    RequestDetails kObj;

                    int TFC = FileCount;

                    for (int ii = 0; ii < TFC; ii++)
                    {
                        kObj = GetFileBuff(ii);

                        kFile = new KUploadedFile();

                        kFile.SetKey(kObj.GetGUID());
                        kFile.FileName = kObj.FileName;

                        kFile.ContentLength = kObj.ContentLength;
                        kFile.ContentType = kObj.ContentType;

                        kFile.TempFileName = kObj.TempFileName;

                        _kFCol.Add(kFile);
                    }
                }
                return _kFCol;
            }
        }

        //commmon specialized routines

        private int _IndexOf(byte[] bArr, char _chr)
        {
            int tempindex;

            byte returnByte = Convert.ToByte(_chr);

            for (tempindex = 0; tempindex < bArr.Length - 1; tempindex++)
            {
                if (bArr[tempindex] == returnByte)
                {
                    break;
                }
            }
            return tempindex;
        }

        private int _IndexOf(int startIndex, string searchValue)
        {
            return (_IndexOf(startIndex, _StringToBuffer(searchValue)));
        }

        private int _IndexOf(int startIndex, int _length, string searchValue)
        {
            return (_IndexOf(startIndex, _length, _StringToBuffer(searchValue)));
        }


        private int _IndexOf(int startIndex, byte[] searchValue)
        {
            return (_IndexOf(startIndex, 0, searchValue));
        }

        private int _IndexOf(int startIndex, int _length, byte[] searchValue)
        {
            return (_IndexOf(_reqBytes, searchValue, startIndex, _length));
        }


        private int _IndexOf(byte[] buffer, byte[] searchValue, int startIndex, int length)
        {
            int foundIndex = 0;
            bool bounded = length != 0;
            if (length == 0)
                length = buffer.Length;

            int i = Array.IndexOf(buffer, searchValue[0], startIndex); // 1st character of string at i
            if (i > startIndex + length)
                i = -1;
            if (i != -1)
            {
                while ((i + foundIndex) < buffer.Length)
                {
                    if (buffer[i + foundIndex] == searchValue[foundIndex])
                    {
                        foundIndex++;
                        if (foundIndex == searchValue.Length)
                            break;
                    }
                    else
                    {
                        i = Array.IndexOf(buffer, searchValue[0], (i + foundIndex));
                        if (i == -1)
                            break;
                        foundIndex = 0;
                    }
                }
                // a bounded search takes only a whole match that starts within its length; an unbounded one
                // also returns a match cut off by the buffer's end, which _StreamBody carries over to the next read
                if (bounded && (i > startIndex + length || foundIndex < searchValue.Length))
                    i = -1;
            }
            return i;
        }


        private byte[] _StringToBuffer(string input)
        {

            int ii;

            char[] ch = input.ToCharArray();
            byte[] st = new byte[ch.Length];
            for (ii = 0; ii < ch.Length; ii++)
            {
                st[ii] = Convert.ToByte(ch[ii]);
            }
            return st;
        }

        private byte[] _CreateBytes(byte[] _data, byte[] add)
        {
            //create the buffer
            byte[] joinedBytes = new byte[_data.Length + add.Length];
            int ii;
            //fill up the rest
            for (ii = 0; ii < _data.Length; ii++)
            {
                joinedBytes[ii] = _data[ii];
            }
            int jj = 0;
            int startAt = _data.Length;
            //append the added bytes after _data
            while (jj < add.Length)
            {
                joinedBytes[startAt] = add[jj];
                jj++;
                startAt++;
            }
            return joinedBytes;
        }

        private byte[] _GetChunkedBytes(int startIndex, int length)
        {
            byte[] newBytes = new byte[length];
            Array.Copy(_reqBytes, startIndex, newBytes, 0, length);
            return newBytes;
        }

        private string _GetChunkedString(byte[] nBytes)
        {
            char[] nChars = new char[ nBytes.Length];

            string retString = string.Empty;
            for (int ii = 0; ii < nBytes.Length; ii++)
            {
                nChars[ii] = Convert.ToChar(nBytes[ii]);
                retString = retString + nChars[ii].ToString();
            }
            return retString;
        }

        private char[] _GetChunkedCharArr(byte[] nBytes)
        {
            char[] nChars = new char[nBytes.Length];

            for (int ii = 0; ii < nBytes.Length; ii++)
            {
                nChars[ii] = Convert.ToChar(nBytes[ii]);
            }
            return nChars;
        }

        private bool _IsByteArrEqual(byte[] comB1, byte[] comB2)
        {
            if (comB1.GetHashCode() == comB2.GetHashCode())
            {
                return true;
            }
            return false;
        }

        #region "Write to stream specialized file v- utilizes 100% of mem as well as time "

        private long _StreamBody(string fileName, int _trueStartIndex)
        {
            FileStream _stream = null;

            _stream = new FileStream(fileName, FileMode.Create);
            int endindex = -1;

            int _startIndex = 0;

            //write the chunks to the file till the end of boundary marker is detected

            byte[] _resBytes;

            long fileLength = 0;

            try
            {
                while (true)
                {
                    if (((UploadState)_module.GetCurrentState() == (UploadState.Canceling)) || ((UploadState)_module.GetCurrentState() == (UploadState.Canceled)))
                    {
                        _stream.Close();
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        //clean all the temp files
                        _EmitExtraFilesAndCancelllController();
                        return fileLength;
                    }
                    //Status Show ,Status on property;
                    _module.SetUploadedBytes(_request.Position);

                    endindex = _IndexOf(_reqBytes, _boundary, _trueStartIndex, 0);

                    if (endindex == -1)
                    {
                        if (_bytesRead < _chunkLength)
                        {
                            if (_trueStartIndex == 0)
                            {
                                _stream.Write(_reqBytes, 0, _bytesRead);
                                _stream.Flush();
                                fileLength = fileLength + _bytesRead;
                                _startIndex = 0;
                                _trueStartIndex = 0;
                                Array.Clear(_reqBytes, 0, _reqBytes.Length);

                                //count the file length he-re.
                                _bytesRead = _request.Read(_reqBytes, 0, _chunkLength);
                            }
                            else
                            {
                                _stream.Write(_reqBytes, _trueStartIndex, _bytesRead - _trueStartIndex);
                                fileLength = fileLength + (_bytesRead - _trueStartIndex);
                                _stream.Flush();

                                _startIndex = 0;
                                _trueStartIndex = 0;
                                Array.Clear(_reqBytes, 0, _reqBytes.Length);
                                _bytesRead = _request.Read(_reqBytes, 0, _chunkLength);
                            }
                        }
                        else
                        {
                            if (_trueStartIndex == 0)
                            {
                                _stream.Write(_reqBytes, 0, _chunkLength);
                                fileLength = fileLength + _chunkLength;  
                                _stream.Flush();

                                _startIndex = 0;
                                Array.Clear(_reqBytes, 0, _reqBytes.Length);

                                _bytesRead = _request.Read(_reqBytes, 0, _chunkLength);
                            }
                            else
                            {
                                _stream.Write(_reqBytes, _trueStartIndex, _bytesRead - _trueStartIndex);
                                fileLength = fileLength + (_bytesRead - _trueStartIndex);  
                                _stream.Flush();

                                _startIndex = 0;
                                _trueStartIndex = 0;
                                Array.Clear(_reqBytes, 0, _reqBytes.Length);

                                _bytesRead = _request.Read(_reqBytes, _startIndex, _bytesRead - _startIndex);
                            }
                        }
                    }
                    else
                    {
                        if (endindex <= _reqBytes.Length - _boundary.Length)
                        {
                            break; // found hit;
                        }
                        else
                        {
                            //end marker detected ,but not within the chunk ,
                            _encoding.GetString(_reqBytes);
                            byte[] _chk = new byte[2];

                            //_startIndex is unchanged , remains the origial one , lets move 
                            //the buffer to section of endindex - 2 and detect "--"
                            Array.Copy(_reqBytes, endindex - 2, _chk, 0, 2); // the last 2 bytes are the marker

                            if (_encoding.GetString(_chk) == StringResolver.ResolveString(570568486))
                            {
                                endindex = endindex - 2;
                                fileLength = fileLength + (endindex - _trueStartIndex);

                                _stream.Write(_reqBytes, _trueStartIndex, endindex - _trueStartIndex);
                                _stream.Flush();
                                _trueStartIndex = 0;

                                //get the residual bytes and move to 0 index end bytes to - 0
                                Array.Copy(_reqBytes, endindex, _reqBytes, 0, _bytesRead - endindex);

                                _encoding.GetString(_reqBytes);
                                _startIndex = _bytesRead - endindex;
                                Array.Clear(_reqBytes, _startIndex, _chunkLength - _startIndex);

                                _bytesRead = _request.Read(_reqBytes, _startIndex, _chunkLength - _startIndex);

                                //get the new bytes from req.
                                _bytesRead = _bytesRead + _startIndex;

                                _encoding.GetString(_reqBytes);
                                _encoding.GetString(_reqBytes);
                            }
                            else
                            {
                                fileLength = fileLength + (endindex - _trueStartIndex);

                                _stream.Write(_reqBytes, _trueStartIndex, endindex - _trueStartIndex);
                                _stream.Flush();
                                _trueStartIndex = 0;

                                //get the residual bytes and move to 0 index end bytes to - 0
                                Array.Copy(_reqBytes, endindex, _reqBytes, 0, _bytesRead - endindex);
                                _encoding.GetString(_reqBytes);
                                _startIndex = _bytesRead - endindex; 
                                Array.Clear(_reqBytes, _startIndex, _chunkLength - _startIndex);

                                _bytesRead = _request.Read(_reqBytes, _startIndex, _chunkLength - _startIndex);

                                //get the new bytes from req.
                                _bytesRead = _bytesRead + _startIndex;

                                _encoding.GetString(_reqBytes);
                                _encoding.GetString(_reqBytes);
                            }
                        }
                    }
                }
                _encoding.GetString(_reqBytes);
                fileLength = fileLength + (endindex - _trueStartIndex);

                if ((endindex - 2 - _trueStartIndex) > 0)
                {
                    _stream.Write(_reqBytes, _trueStartIndex, endindex - 2 - _trueStartIndex);
                    _stream.Flush();
                }

                int tpLen;
                if (_bytesRead != 0)
                {
                    tpLen = _bytesRead - endindex;
                }
                else
                {
                    tpLen = endindex - _trueStartIndex;
                    _trueStartIndex = 0;
                }

                _resBytes = new byte[tpLen];

                Array.Copy(_reqBytes, endindex, _resBytes, 0, tpLen);

                Array.Clear(_reqBytes, 0, _reqBytes.Length);

                Array.Copy(_resBytes, _reqBytes, tpLen);
                _encoding.GetString(_reqBytes);

                if (_request.Position != _request.Length)
                {

                    _startIndex = tpLen;               
                    _bytesRead = _request.Read(_reqBytes, _startIndex, _chunkLength - _startIndex);
                    //get the new bytes from req.
                    _bytesRead = _bytesRead + tpLen;
                }
                _encoding.GetString(_reqBytes);
                _stream.Close();
            }
            finally
            {
                _stream.Close();
            }
            return fileLength;
        }
        #endregion

        private void _EmitExtraFilesAndCancelllController()
        {
            foreach (RequestDetails kFile in _kFNCol)
            {
                 if (File.Exists(kFile.TempFileName))
                {
                    File.Delete(kFile.TempFileName);
                }               
            }
            _module.SetState(UploadState.Canceled);            
        }
    }
}
