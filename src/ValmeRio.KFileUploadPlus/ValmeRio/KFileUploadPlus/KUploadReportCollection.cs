using System;
using System.Collections;

namespace ValmeRio.KFileUploadPlus
{
    /// <summary>
    /// The purpose of this class is to hold a collections of undelaying report , render by each report
    /// of the uploaded files.
    /// </summary>
    public sealed class KUploadReportCollection: ArrayList
    {
       
        internal KUploadReport FindReport(string guid)
        {
            foreach (KUploadReport rep in this)
            {
                if (rep.GetInputName() == guid)
                {
                    return rep;
                }
            }
            throw new Exception();
        }


        public KUploadReport this[int Index]
        {
            get
            {
                return (KUploadReport)base[Index];

            }
        }
    }
}
