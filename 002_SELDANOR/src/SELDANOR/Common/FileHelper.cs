/*
 * Provides three independent static utilities: a fixed lookup from a file extension to a MIME
 * content-type string, a recursive copy of a directory tree, and a Base64 MD5 digest of a byte
 * array. The methods share no state, and none calls another except CopyDirectory, which calls
 * itself once for each subdirectory. Any of them can be called on its own, in any order, with no
 * setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace SELDANOR.Common
{
    /// <summary>
    /// Holds only static methods and no fields, so callers use it without creating an instance, and
    /// calls on different threads do not interfere through the class itself.
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Maps an extension to a content type with one string switch. The argument must include
        /// the leading dot and match a case label exactly, because a C# string switch compares
        /// ordinally and is case-sensitive. For example, ".jpg" returns "image/jpeg", but ".JPG" or
        /// "jpg" matches no label and falls to the default, "application/octet-stream". A null
        /// argument matches no case label and also reaches the default instead of throwing.
        /// </summary>
        public static string GetContentTypeByExtension(string extension)
        {
            // C# rejects duplicate case labels at compile time, so each extension can appear only
            // once. Adding an extension that is already listed fails to build rather than silently
            // shadowing the earlier entry. The order of the cases does not affect the result.
            switch (extension)
            {
                case ".ai":
                    {
                        return "application/postscript";
                    }
                case ".aif":
                case ".aifc":
                case ".aiff":
                    {
                        return "audio/x-aiff";
                    }
                case ".asc":
                    {
                        return "text/plain";
                    }
                case ".atom":
                    {
                        return "application/atom+xml";
                    }
                case ".au":
                    {
                        return "audio/basic";
                    }
                case ".avi":
                    {
                        return "video/x-msvideo";
                    }
                case ".bcpio":
                    {
                        return "application/x-bcpio";
                    }
                // ".bin" is listed explicitly even though its value equals the default, so
                // removing this case would not change what callers receive.
                case ".bin":
                    {
                        return "application/octet-stream";
                    }
                case ".bmp":
                    {
                        return "image/bmp";
                    }
                case ".cdf":
                    {
                        return "application/x-netcdf";
                    }
                case ".cgm":
                    {
                        return "image/cgm";
                    }
                case ".class":
                    {
                        return "application/octet-stream";
                    }
                case ".cpio":
                    {
                        return "application/x-cpio";
                    }
                case ".cpt":
                    {
                        return "application/mac-compactpro";
                    }
                case ".csh":
                    {
                        return "application/x-csh";
                    }
                case ".css":
                    {
                        return "text/css";
                    }
                case ".dcr":
                case ".dir":
                case ".dxr":
                    {
                        return "application/x-director";
                    }
                // ".dif" returns the same video type as ".dv" further down, so a change to one
                // mapping does not carry over to the other.
                case ".dif":
                    {
                        return "video/x-dv";
                    }
                case ".djv":
                case ".djvu":
                    {
                        return "image/vnd.djvu";
                    }
                // All seven of these binary extensions share one block that returns the same value
                // as the default. Adding another executable or archive extension here has no
                // visible effect unless it is given a different type.
                case ".dll":
                case ".dmg":
                case ".dms":
                case ".exe":
                case ".lha":
                case ".lzh":
                case ".so":
                    {
                        return "application/octet-stream";
                    }
                case ".doc":
                    {
                        return "application/msword";
                    }
                case ".dtd":
                    {
                        return "application/xml-dtd";
                    }
                case ".dv":
                    {
                        return "video/x-dv";
                    }
                case ".dvi":
                    {
                        return "application/x-dvi";
                    }
                case ".eps":
                case ".ps":
                    {
                        return "application/postscript";
                    }
                case ".etx":
                    {
                        return "text/x-setext";
                    }
                case ".ez":
                    {
                        return "application/andrew-inset";
                    }
                case ".gif":
                    {
                        return "image/gif";
                    }
                case ".gram":
                    {
                        return "application/srgs";
                    }
                case ".grxml":
                    {
                        return "application/srgs+xml";
                    }
                case ".gtar":
                    {
                        return "application/x-gtar";
                    }
                case ".hdf":
                    {
                        return "application/x-hdf";
                    }
                case ".hqx":
                    {
                        return "application/mac-binhex40";
                    }
                // Both spellings share a single return, so a change to the HTML type applies to
                // ".html" and ".htm" together.
                case ".html":
                case ".htm":
                    {
                        return "text/html";
                    }
                // ".svg" sits outside the alphabetical run of its neighbours. Because matching
                // does not depend on case order, its position has no effect on lookups.
                case ".svg":
                    {
                        return "image/svg+xml";
                    }
                case ".ice":
                    {
                        return "x-conference/x-cooltalk";
                    }
                case ".ico":
                    {
                        return "image/x-icon";
                    }
                case ".ics":
                case ".ifb":
                    {
                        return "text/calendar";
                    }
                case ".ief":
                    {
                        return "image/ief";
                    }
                case ".iges":
                case ".igs":
                    {
                        return "model/iges";
                    }
                case ".jnlp":
                    {
                        return "application/x-java-jnlp-file";
                    }
                case ".jp2":
                    {
                        return "image/jp2";
                    }
                case ".jpe":
                case ".jpeg":
                case ".jpg":
                    {
                        return "image/jpeg";
                    }
                case ".js":
                    {
                        return "application/x-javascript";
                    }
                // ".kar" returns the same MIDI type as ".mid" and ".midi" but sits in its own
                // block, so those mappings must be edited separately to stay aligned.
                case ".kar":
                    {
                        return "audio/midi";
                    }
                case ".latex":
                    {
                        return "application/x-latex";
                    }
                case ".m3u":
                    {
                        return "audio/x-mpegurl";
                    }
                case ".m4a":
                case ".m4b":
                case ".m4p":
                    {
                        return "audio/mp4a-latm";
                    }
                case ".m4u":
                    {
                        return "video/vnd.mpegurl";
                    }
                case ".m4v":
                    {
                        return "video/x-m4v";
                    }
                case ".mac":
                    {
                        return "image/x-macpaint";
                    }
                case ".man":
                    {
                        return "application/x-troff-man";
                    }
                case ".mathml":
                    {
                        return "application/mathml+xml";
                    }
                case ".me":
                    {
                        return "application/x-troff-me";
                    }
                case ".msh":
                case ".mesh":
                case ".silo":
                    {
                        return "model/mesh";
                    }
                case ".mid":
                case ".midi":
                    {
                        return "audio/midi";
                    }
                case ".mif":
                    {
                        return "application/vnd.mif";
                    }
                case ".mov":
                case ".qt":
                    {
                        return "video/quicktime";
                    }
                case ".movie":
                    {
                        return "video/x-sgi-movie";
                    }
                case ".mp2":
                case ".mpga":
                case ".mp3":
                    {
                        return "audio/mpeg";
                    }
                case ".mp4":
                    {
                        return "video/mp4";
                    }
                case ".mpe":
                case ".mpeg":
                case ".mpg":
                    {
                        return "video/mpeg";
                    }
                case ".ms":
                    {
                        return "application/x-troff-ms";
                    }
                case ".mxu":
                    {
                        return "video/vnd.mpegurl";
                    }
                case ".nc":
                    {
                        return "application/x-netcdf";
                    }
                case ".oda":
                    {
                        return "application/oda";
                    }
                case ".ogg":
                    {
                        return "application/ogg";
                    }
                case ".pbm":
                    {
                        return "image/x-portable-bitmap";
                    }
                case ".pct":
                case ".pic":
                case ".pict":
                    {
                        return "image/pict";
                    }
                case ".pdb":
                    {
                        return "chemical/x-pdb";
                    }
                case ".pdf":
                    {
                        return "application/pdf";
                    }
                case ".pgm":
                    {
                        return "image/x-portable-graymap";
                    }
                case ".pgn":
                    {
                        return "application/x-chess-pgn";
                    }
                case ".png":
                    {
                        return "image/png";
                    }
                case ".pnm":
                    {
                        return "image/x-portable-anymap";
                    }
                case ".pnt":
                case ".pntg":
                    {
                        return "image/x-macpaint";
                    }
                case ".ppm":
                    {
                        return "image/x-portable-pixmap";
                    }
                case ".ppt":
                    {
                        return "application/vnd.ms-powerpoint";
                    }
                // ".qti" and ".qtif" return identical strings from two separate blocks, so keeping
                // them equal needs both edited.
                case ".qti":
                    {
                        return "image/x-quicktime";
                    }
                case ".qtif":
                    {
                        return "image/x-quicktime";
                    }
                case ".ra":
                case ".ram":
                    {
                        return "audio/x-pn-realaudio";
                    }
                case ".ras":
                    {
                        return "image/x-cmu-raster";
                    }
                case ".rdf":
                    {
                        return "application/rdf+xml";
                    }
                case ".rgb":
                    {
                        return "image/x-rgb";
                    }
                case ".rm":
                    {
                        return "application/vnd.rn-realmedia";
                    }
                case ".roff":
                    {
                        return "application/x-troff";
                    }
                case ".rtf":
                    {
                        return "text/rtf";
                    }
                case ".rtx":
                    {
                        return "text/richtext";
                    }
                case ".sgm":
                case ".sgml":
                    {
                        return "text/sgml";
                    }
                case ".sh":
                    {
                        return "application/x-sh";
                    }
                case ".shar":
                    {
                        return "application/x-shar";
                    }
                case ".sit":
                    {
                        return "application/x-stuffit";
                    }
                case ".skd":
                case ".skm":
                case ".skp":
                case ".skt":
                    {
                        return "application/x-koan";
                    }
                case ".smi":
                case ".smil":
                    {
                        return "application/smil";
                    }
                case ".snd":
                    {
                        return "audio/basic";
                    }
                case ".spl":
                    {
                        return "application/x-futuresplash";
                    }
                case ".src":
                    {
                        return "application/x-wais-source";
                    }
                case ".sv4cpio":
                    {
                        return "application/x-sv4cpio";
                    }
                case ".sv4crc":
                    {
                        return "application/x-sv4crc";
                    }
                case ".swf":
                    {
                        return "application/x-shockwave-flash";
                    }
                case ".t":
                case ".tr":
                    {
                        return "application/x-troff";
                    }
                case ".tar":
                    {
                        return "application/x-tar";
                    }
                case ".tcl":
                    {
                        return "application/x-tcl";
                    }
                case ".tex":
                    {
                        return "application/x-tex";
                    }
                case ".texi":
                case ".texinfo":
                    {
                        return "application/x-texinfo";
                    }
                case ".tif":
                case ".tiff":
                    {
                        return "image/tiff";
                    }
                case ".tsv":
                    {
                        return "text/tab-separated-values";
                    }
                case ".txt":
                    {
                        return "text/plain";
                    }
                case ".ustar":
                    {
                        return "application/x-ustar";
                    }
                case ".vcd":
                    {
                        return "application/x-cdlink";
                    }
                case ".vrml":
                case ".wrl":
                    {
                        return "model/vrml";
                    }
                case ".vxml":
                    {
                        return "application/voicexml+xml";
                    }
                case ".wav":
                    {
                        return "audio/x-wav";
                    }
                case ".wbmp":
                    {
                        return "image/vnd.wap.wbmp";
                    }
                case ".wbmxl":
                    {
                        return "application/vnd.wap.wbxml";
                    }
                case ".wml":
                    {
                        return "text/vnd.wap.wml";
                    }
                case ".wmlc":
                    {
                        return "application/vnd.wap.wmlc";
                    }
                case ".wmls":
                    {
                        return "text/vnd.wap.wmlscript";
                    }
                case ".wmlsc":
                    {
                        return "application/vnd.wap.wmlscriptc";
                    }
                case ".xbm":
                    {
                        return "image/x-xbitmap";
                    }
                case ".xht":
                case ".xhtml":
                    {
                        return "application/xhtml+xml";
                    }
                case ".xls":
                    {
                        return "application/vnd.ms-excel";
                    }
                case ".xml":
                    {
                        return "application/xml";
                    }
                case ".xpm":
                    {
                        return "image/x-xpixmap";
                    }
                // ".xsl" returns the generic XML type, while ".xslt" just below returns its own
                // XSLT type. These two extensions therefore do not map alike.
                case ".xsl":
                    {
                        return "application/xml";
                    }
                case ".xslt":
                    {
                        return "application/xslt+xml";
                    }
                case ".xul":
                    {
                        return "application/vnd.mozilla.xul+xml";
                    }
                case ".xwd":
                    {
                        return "image/x-xwindowdump";
                    }
                case ".xyz":
                    {
                        return "chemical/x-xyz";
                    }
                case ".zip":
                    {
                        return "application/zip";
                    }
                // Catches every unlisted extension, an empty string, null, and any casing that
                // differs from the labels above. The result is a generic binary type, so this
                // method always returns a non-null string.
                default:
                    {
                        return "application/octet-stream";
                    }
            }
        }

        /// <summary>
        /// Copies every file in the source into the destination and, when copySubDirs is true,
        /// recurses so the destination mirrors the source tree. For example, a source holding f.txt
        /// and B/g.txt copied to D yields D/f.txt and D/B/g.txt. Each level copies its own files
        /// before it descends. A failure partway, such as a locked or existing file, throws and
        /// leaves the files already copied in place.
        /// </summary>
        public static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs = true, bool overwriteFiles = true)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(sourceDirName);
            // The source is checked before anything is written, so a missing source throws without
            // creating the destination directory.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // The subdirectory list is captured as an array before the destination is created. As
            // a result, a destination newly created directly inside the source does not appear in
            // this level's list.
            var dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                // CreateDirectory also creates any missing parent folders of destDirName, so the
                // destination may be several levels deeper than an existing path.
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();
            // Only the files directly in this directory are copied here. Files in nested folders
            // are reached through the recursive calls below.
            foreach (var file in files)
            {
                // The copy keeps the source file's name and extension; only the folder changes.
                var tempPath = Path.Combine(destDirName, file.Name);
                // When overwriteFiles is false and a file of the same name already exists in the
                // destination, CopyTo throws an IOException. This stops the whole copy at that
                // file.
                file.CopyTo(tempPath, overwriteFiles);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                // Each subdirectory is fully copied, including its own descendants, before the
                // next sibling is started. The traversal is therefore depth-first.
                foreach (var subdir in dirs)
                {
                    // The destination subfolder takes the same name as the source subfolder, which
                    // keeps relative paths identical under the new root.
                    var tempPath = Path.Combine(destDirName, subdir.Name);
                    // Both flags are passed down unchanged, so a non-overwriting copy stays
                    // non-overwriting at every depth. This call is reached only when copySubDirs
                    // is true, so that value is what each deeper level receives.
                    CopyDirectory(subdir.FullName, tempPath, copySubDirs, overwriteFiles);
                }
            }
        }

        /// <summary>
        /// Returns an MD5 digest of the given bytes as Base64 text, so equal byte arrays always
        /// produce equal strings. An empty array is still hashed and gives a valid digest, not
        /// null.
        /// </summary>
        public static string GetFileHash(byte[] fileBytes)
        {
            // Null input returns null instead of throwing. Callers comparing hashes must handle a
            // null result separately from a real digest.
            if (fileBytes == null)
            {
                return null;
            }

            // A new MD5 instance is created for each call and disposed by the using block. No
            // hashing object is kept between calls, so concurrent calls do not share one.
            using (var md5 = MD5.Create())
            {
                // ComputeHash reads the entire array in one pass. The input must already be fully
                // in memory, and its size does not change the 16-byte length of the digest.
                byte[] computedHashBytes = md5.ComputeHash(fileBytes);
                // Base64 turns the 16 digest bytes into 24 characters, because 16 bytes fill six
                // 3-byte groups whose last group is padded with "==". The text differs from a
                // hexadecimal digest of the same bytes, so stored hashes must use this same
                // encoding to compare equal.
                string fileHash = Convert.ToBase64String(computedHashBytes);

                return fileHash;
            }
        }
    }
}
