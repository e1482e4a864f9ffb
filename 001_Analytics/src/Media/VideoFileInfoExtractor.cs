/*
 * Reads container, video and audio properties of a media file through the MediaInfo library. It
 * returns them as three dictionaries packed in a Tuple typed as object, so callers must cast it
 * back to the three-dictionary Tuple. Each field name becomes an Inform template, and the text
 * MediaInfo returns is stored under that name. Any exception is written to the console and turns
 * the result into null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MediaInfo.DotNetWrapper;

namespace Analytics.Media
{
    public class VideoFileInfoExtractor
    {
        /// <summary>
        /// Field names are passed to MediaInfo verbatim. A name repeated within one array would
        /// make Dictionary.Add throw, which the catch turns into a null result.
        /// </summary>
        static string[] GeneralFields = { "FileSize", "Format", "Duration" };
        static string[] VideoFields = {"Format", "BitRate", "Width", "Height", "CodecID", "DisplayAspectRatio/String",
			"FrameRate", "FrameCount", "StreamSize", "ColorSpace", "BitDepth"};
        static string[] AudioFields = {"Format", "Format_Profile", "Duration", "BitRate_Mode", "BitRate", "Channel(s)",
			"SamplingRate", "StreamSize", "CodecID/Hint"};

        public static object GetInfo(String filename)
        {
            try
            {
                using (MediaInfo.DotNetWrapper.MediaInfo mediaInfo = new MediaInfo.DotNetWrapper.MediaInfo())
                {
                    mediaInfo.Open(filename);
                    mediaInfo.Option("Complete", "1"); 	// may take extra 1-3 seconds but gives frame count
                    // collect GENERAL
                    Dictionary<String, Object> dictGen = new Dictionary<String, Object>();
                    foreach (String fi in GeneralFields)
                    {
                        // For "Duration" the template is "General;%Duration%", so Inform returns
                        // just that value as a string.
                        mediaInfo.Option("Inform", String.Format("General;%{0}%", fi));
                        dictGen.Add(fi, mediaInfo.Inform());
                    }
                    FileInfo fileInfo = new FileInfo(filename);
                    // File-system timestamps are stored as DateTime values, unlike the string
                    // results from MediaInfo.
                    dictGen.Add("LastWriteTimeUtc", fileInfo.LastWriteTimeUtc);
                    dictGen.Add("CreationTimeUtc", fileInfo.CreationTimeUtc);
                    // collect VIDEO
                    Dictionary<String, Object> dictVideo = new Dictionary<String, Object>();
                    foreach (String fi in VideoFields)
                    {
                        mediaInfo.Option("Inform", String.Format("Video;%{0}%", fi));
                        dictVideo.Add(fi, mediaInfo.Inform());
                    }
                    //collect AUDIO
                    Dictionary<String, Object> dictAudio = new Dictionary<String, Object>();
                    foreach (String fi in AudioFields)
                    {
                        mediaInfo.Option("Inform", String.Format("Audio;%{0}%", fi));
                        dictAudio.Add(fi, mediaInfo.Inform());
                    }
                    return Tuple.Create(dictGen, dictVideo, dictAudio);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
                return null;
            }
        }
    }
}
