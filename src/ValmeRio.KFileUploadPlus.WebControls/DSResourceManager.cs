/*
 * Loads localized strings from an XML file under the application's Resources folder into a shared
 * static table and returns them by id. The static constructor loads the en-us set first. Reload
 * replaces the table only when asked for a different language, and getString reads whichever table
 * the last reload built.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
namespace ValmeRio.KFileUploadPlus.WebControls
{
    internal class DSResourceManager 
    {
                
        static Hashtable    ms_oResourceTable                   ;
        static string       ms_sLanguage                                ;
      
        // Reload and getString take the class's lock in turn, so a reader never meets the table
        // while it is reset or filled, and two reloads never fill the same table.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool Reload( string sLanguage , string sXMLFileName  )
        {
            bool Result = false;

            // Asking again for the current language returns false and keeps the existing table, so
            // the file is not reread.
            if ( ms_sLanguage != sLanguage )
            {
                init() ;

                // The language is recorded and an empty table is made before the file check, so a
                // missing file leaves an empty table for that language and returns false.
                ms_sLanguage = sLanguage    ;
                ms_oResourceTable = new Hashtable() ;

                // Load XML ファイルのロード
                XmlDocument doc = null ;

                XmlNode locnode ;

                /*
                  * <localization>
                  *    <string id="upload_width">Width</string> 
                  *    <string id="upload_height">HeightboImage</string>
                  *    <string id=""></string>
                  * </localization>
                  */
                if ( File.Exists( AppDomain.CurrentDomain.BaseDirectory.ToString().Replace("/" , "\\" ) + @"\Resources\" + sLanguage + "\\" + sXMLFileName + ".xml" )  == true )
                {
                    doc = new XmlDocument () ;
                    // With no resolver, loading does not fetch external DTDs or entities.
                    doc.XmlResolver = null ;
                    doc.Load( AppDomain.CurrentDomain.BaseDirectory.ToString().Replace("/" , "\\" ) + @"\Resources\" + sLanguage + "\\" + sXMLFileName + ".xml" ) ;

                    locnode = doc.SelectSingleNode( "localization") ; 
                         
                    /* Xmlからデータを抜き出し */
                    foreach ( XmlNode oNode in locnode.ChildNodes )
                    {
                        if ( oNode.NodeType == XmlNodeType.Element && oNode.Name == "string" )
                        {
                            // Hashtable.Add throws on a repeated id, so each id in the file must
                            // be unique.
                            ms_oResourceTable.Add( oNode.Attributes["id"].Value , oNode.InnerText ) ;  
                        }
                    }

                    Result = true ;
                }
               
            }
            else 
            {
                Result = false;
            }
            return Result;
        }
        
        public static bool Reload( string sLanguage)
        {
            return Reload(sLanguage, "KFileUploadPlusProgressBar");
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string   getString ( string sID )
        {
            // The Hashtable indexer returns null for an unknown id, and the cast passes that null
            // through.
            return (string)ms_oResourceTable[sID] ;
        }

        private static void init()
        {
            ms_oResourceTable = null ;
            ms_sLanguage = string.Empty ;
        }


        /// <summary>
        /// Runs once before the class is first used, so getString can read the en-us table without
        /// an explicit Reload.
        /// </summary>
        static DSResourceManager()
        {
            Reload("en-us", "KFileUploadPlusProgressBar");
        }
    }   
}
