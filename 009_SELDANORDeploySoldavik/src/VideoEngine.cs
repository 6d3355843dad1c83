/*
 * Runs a background loop that, for each environment listed in the admin database, reads the local
 * tutorial videos and compares them with the list served by the central web service. Start owns
 * the loop and hands each environment's local list, folder paths and connection data to
 * CheckForVideos. That method deletes local records missing centrally, then, for every central
 * video not equal to a local one, fetches its record, files and translations, checks the file
 * hashes on disk and stores the record. ConvertVideoList turns database entities into the Video
 * class so that its field-by-field Equals can drive that comparison. Stop only clears the flag
 * that the loop checks between passes.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Threading;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// Used as one shared instance; the private constructor leaves Instance as the only way to get
    /// one.
    /// </summary>
    class VideoEngine
    {
        #region Properties
        /// <summary>
        /// Wait between sync passes, set to 24 hours in the constructor and used with Thread.Join
        /// as a sleep.
        /// </summary>
        private TimeSpan _interval;

        #endregion

        #region Constructors

        /// <summary>
        /// Created lazily on the first read of Instance and reused afterwards.
        /// </summary>
        static VideoEngine _instance;

        public static VideoEngine Instance
        {
            get
            {
                return _instance ?? (_instance = new VideoEngine());
            }
        }

        private VideoEngine()
        {
            _interval = new TimeSpan(24, 0, 0);
        }

        /// <summary>
        /// Checked only at the top of each pass of the loop in Start; Stop clears it, so a pass
        /// already running, including its waits, finishes before the loop ends. Start sets it again.
        /// </summary>
        private bool _running = true;

        public void Start()
        {
            try
            {
                _running = true;
                // The sync loop runs on its own task so Start returns at once; the surrounding try
                // only sees errors raised while creating and starting that task.
                new Task(() =>
                {

                while (_running)
                {
                    try
                    {
                    // The repository and environment list are read again at the start of every
                    // pass, so environments added or removed in the admin database are picked up
                    // on the next pass.
                    EnvironmentsRepository environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                    List<SELDANOR.Deploy.Soldavik.DL.Environment> environments = environmentsRepository.GetEnvironments();

                    foreach (var environment in environments)
                    {
                        // The same connection data feeds the settings repository, the read of
                        // local videos and the repository that CheckForVideos writes through.
                        ConnectionData data = environmentsRepository.GetEnvironmentConnectionData(environment.Id, true);

                        ProfileSettingsRepository profileSettingsRepository = new ProfileSettingsRepository(Configuration.GetConnectionString(data, true));

                            // Folder paths come from the environment's profile settings;
                            // CheckForVideos appends file names to these strings directly.
                            var videoPath = profileSettingsRepository.GetProfileSettingValue("SELDANOR.Tutorial.VideoFolderPath");
                            var thumbPath = profileSettingsRepository.GetProfileSettingValue("SELDANOR.Tutorial.ThumbFolderPath");
                            // Local state is loaded before the check, so deletions and the
                            // equality test work against the database as it stood when this
                            // environment's turn began.
                            List<Video> localVideos = ConvertVideoList(new VideoRepository(Configuration.GetConnectionString(data, true)).GetAllVideos());
                            //if a env does not have the right path it is useless to check.
                            if (!string.IsNullOrEmpty(videoPath))
                            {
                                CheckForVideos(localVideos, videoPath, thumbPath, data);
                            }
                    }
                    
                    
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }

                    // The 24-hour wait follows each full pass over all environments, so a pass
                    // takes about 24 hours plus sync time however many environments exist.
                    Thread.CurrentThread.Join(_interval);
                }
                }).Start();
            }
            catch (Exception ex)
            {
                // The error is logged and Start returns normally.
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Maps each database video to the Video class compared in CheckForVideos; AccentColor and
        /// ApplicationName are read from the linked Application, so every entity needs that link
        /// loaded or the mapping throws. An empty input gives an empty list.
        /// </summary>
        public List<Video> ConvertVideoList(List<SELDANOR.Deploy.Soldavik.DL.Video> videoList)
        {
            List<Video> clientVideoList = new List<Video>();
            foreach(SELDANOR.Deploy.Soldavik.DL.Video video in videoList)
            {
                clientVideoList.Add(new Video
                {
                    Id = video.Id,
                    ApplicationId = video.ApplicationId,
                    Title = video.Title,
                    ShortDescription = video.ShortDescription,
                    Description = video.Description,
                    ActionName = video.ActionName,
                    ActionUrl = video.ActionUrl,
                    Source = video.Source,
                    Thumbnail = video.Thumbnail,
                    UploadDate = video.UploadDate,
                    AccentColor = video.Application.Color,
                    ApplicationName = video.Application.FullName,
                    IsActive = video.IsActive,
                    VideoHash = video.VideoHash,
                    ThumbnailHash = video.ThumbnailHash
                });
            }
            return clientVideoList;
        }

        /// <summary>
        /// Returns 1 when a file fails its hash check, which ends the run for this environment and
        /// leaves later central videos for the next pass; otherwise returns 0, also after a logged
        /// exception. Start does not read the value.
        /// </summary>
        public int CheckForVideos(List<Video> localVideos, string videoPath , string thumbPath, ConnectionData connectionData)
        {
            try
            {
                VideoRepository localVideoRepository = new VideoRepository(Configuration.GetConnectionString(connectionData, true));
                // One GET for the full central list; a null response skips the whole check.
                string result = RequestHelper.Get(Configuration.WebServiceUrl + "Video");

                if (result != null)
                {
                    List<Video> globalVideos = JsonConvert.DeserializeObject<List<Video>>(result);

                    // A null or empty central list counts as no data, so local videos are never
                    // all deleted because the service returned nothing.
                    if (globalVideos != null && globalVideos.Count != 0)
                    {
                        // Id lists let the deletion step test membership by id alone, unlike the
                        // full-field comparison used below for downloads.
                        List<Guid> localVideoIds = localVideos.Select(o => o.Id).ToList();
                        List<Guid> globalVideoIds = globalVideos.Select(o => o.Id).ToList();
                        
                        //Remove deleted videos
                        foreach (Guid id in localVideoIds)
                        {
                            if (!globalVideoIds.Contains(id))
                            {
                                localVideoRepository.DeleteVideo(id);
                                // The id came from localVideos, so FirstOrDefault finds the record
                                // and the logged title is its local title.
                                Log.Info("Removed video: " + localVideos.FirstOrDefault(o => o.Id == id).Title + ".");
                            }
                        }
                        foreach (var globalVideo in globalVideos)
                        {
                            // Contains uses Video.Equals, which compares every field, so a central
                            // video whose title, hash, upload date or any other field differs from
                            // its local copy counts as new and is replaced; for example, the same
                            // Id with a changed VideoHash matches no local entry, so the video is
                            // fetched again.
                            if (!localVideos.Contains(globalVideo))
                            {
                                // The old record is deleted before the fetch, so if the fetch
                                // returns null or a hash check fails, the video stays absent
                                // locally until a later pass succeeds.
                                localVideoRepository.DeleteVideo(globalVideo.Id);
                                // Per-video request whose response carries the record together
                                // with the video bytes, thumbnail bytes and translations.
                                string newItem = RequestHelper.Get(Configuration.WebServiceUrl + "Video?id=" + globalVideo.Id);
                                if (newItem != null)
                                {
                                VideoStream vs = JsonConvert.DeserializeObject<VideoStream>(newItem);
                                if (vs != null)
                                {
                                    SELDANOR.Deploy.Soldavik.Video video = JsonConvert.DeserializeObject<VideoStream>(newItem).Video;
                                    byte[] video_file = JsonConvert.DeserializeObject<VideoStream>(newItem).File;
                                    byte[] thumnail = JsonConvert.DeserializeObject<VideoStream>(newItem).Thumbnail;
                                    List<VideoLocalization> localizations = JsonConvert.DeserializeObject<VideoStream>(newItem).VideoLocalization;
                                    // Nothing is written unless the record and both byte arrays
                                    // are present; translations may be absent.
                                    if (video != null && video_file != null && thumnail != null)
                                    {
                                        // The file name is the text after the last backslash of
                                        // Source and is appended directly to videoPath, so the
                                        // setting needs a trailing separator; for example, Source
                                        // C:\media\intro.mp4 and videoPath D:\Videos\ give
                                        // D:\Videos\intro.mp4. With no backslash, LastIndexOf
                                        // returns -1, so the whole Source is used.
                                        string videoFilePath = videoPath + video.Source.Substring(video.Source.LastIndexOf('\\') + 1);
                                        string thumbFilePath = thumbPath + video.Thumbnail.Substring(video.Thumbnail.LastIndexOf('\\') + 1);

                                            Log.Info("Downloading new video: " + video.Title + "...");

                                            // Missing target folders are created so that
                                            // WriteAllBytes does not fail on a new environment.
                                            FileInfo videoInfo = new FileInfo(videoFilePath);
                                            if (!videoInfo.Directory.Exists)
                                                videoInfo.Directory.Create();

                                            FileInfo thumbInfo = new FileInfo(thumbFilePath);
                                            if (!thumbInfo.Directory.Exists)
                                                thumbInfo.Directory.Create();

                                            // An existing file with the expected hash is kept, so
                                            // files are not rewritten when only record fields
                                            // changed.
                                            if (!File.Exists(thumbFilePath) || FileHelper.GetBetterFileHash(thumbFilePath) != video.ThumbnailHash)
                                                File.WriteAllBytes(thumbFilePath, thumnail);

                                            if (!File.Exists(videoFilePath) || FileHelper.GetBetterFileHash(videoFilePath) != video.VideoHash)
                                                File.WriteAllBytes(videoFilePath, video_file);

                                            // Hashes are read again after writing, so both kept
                                            // files and freshly written bytes must match the
                                            // central values before anything reaches the database.
                                            if (FileHelper.GetBetterFileHash(videoFilePath) != video.VideoHash)
                                            {
                                                Log.Info("Video hash mismatch, abort download.");
                                                return 1;
                                            }
                                            if (FileHelper.GetBetterFileHash(thumbFilePath) != video.ThumbnailHash)
                                            {
                                                Log.Info("Thumbnail hash mismatch, abort download.");
                                                return 1;
                                            }

                                            // creates video in local repository
                                            SELDANOR.Deploy.Soldavik.DL.Video tempVideo = new SELDANOR.Deploy.Soldavik.DL.Video
                                            {
                                                Id = video.Id,
                                                ApplicationId = video.ApplicationId,
                                                Title = video.Title,
                                                ShortDescription = video.ShortDescription,
                                                Description = video.Description,
                                                ActionName = video.ActionName,
                                                ActionUrl = video.ActionUrl,
                                                Source = video.Source,
                                                Thumbnail = video.Thumbnail,
                                                UploadDate = video.UploadDate,
                                                IsActive = video.IsActive,
                                                VideoHash = video.VideoHash,
                                                ThumbnailHash = video.ThumbnailHash,

                                            };
                                            // The record is stored only after both files pass
                                            // their checks; the entity built above carries no
                                            // AccentColor or ApplicationName.
                                            localVideoRepository.UploadVideo(tempVideo);
                                            // Translations are stored as one batch after the video
                                            // record; a null or empty list stores none.
                                            if (localizations !=null && localizations.Count != 0)
                                            {
                                                List<SELDANOR.Deploy.Soldavik.DL.VideoLocalization> tempVideoLocalization = new List<SELDANOR.Deploy.Soldavik.DL.VideoLocalization>();
                                                foreach (VideoLocalization videoLocalization in localizations)
                                                {
                                                    SELDANOR.Deploy.Soldavik.DL.VideoLocalization tempLocalization = new SELDANOR.Deploy.Soldavik.DL.VideoLocalization
                                                    {
                                                        Id = videoLocalization.Id,
                                                        Video = tempVideo,
                                                        LanguageISO = videoLocalization.LanguageISO,
                                                        Title = videoLocalization.Title,
                                                        ShortDescription = videoLocalization.ShortDescription,
                                                        Description = videoLocalization.Description,
                                                        ActionName = videoLocalization.ActionName,
                                                    };
                                                    tempVideoLocalization.Add(tempLocalization);
                                                }
                                                localVideoRepository.UploadVideoLocalization(tempVideoLocalization);
                                            }
                                            Log.Info("Finished downloading.");
                                    }
                                }
                                else { Log.Info("Received null object from API, abort download."); }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the check for this environment, is logged, and falls through
                // to return 0.
                Log.Error(e);                
            }

            return 0;
        }

        /// <summary>
        /// Only prevents further passes; it does not interrupt a Join wait or a check already
        /// running.
        /// </summary>
        public void Stop()
        {
            _running = false;
        }

        #endregion
    }

    /// <summary>
    /// Carries a video as exchanged with the central service and as compared against local records;
    /// equality is by value over every property.
    /// </summary>
    public class Video : IEquatable<Video>
    {
        #region Fields/Properties

        /// <summary>
        /// Id of the video.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Application Id.
        /// </summary>
        public Guid ApplicationId { get; set; }

        /// <summary>
        /// Title of the video.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// ShortDescription of the video.
        /// </summary>
        public string ShortDescription { get; set; }

        /// <summary>
        /// Description of the video.
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Action Verb as description.
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// Address where the video should lead after the action is performed.
        /// </summary>
        public string ActionUrl { get; set; }

        /// <summary>
        /// Path to the source of the video.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Path to the thumbnail of the video.
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// Date time when the video is uploaded (or modified).
        /// </summary>
        public DateTime UploadDate { get; set; }

        /// <summary>
        /// Accent color of parent application.
        /// </summary>
        public string AccentColor { get; set; }

        /// <summary>
        /// Full name of the parent application.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Flag if uploaded video is active/inactive in function app.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Expert Hash Value of the uploaded file.
        /// </summary>
        public string VideoHash { get; set; }

        /// <summary>
        /// Expert Hash Value of the uploaded thumbnail.
        /// </summary>
        public string ThumbnailHash { get; set; }

        /// <summary>
        /// Returns if 2 objects are equal (deep equality)
        /// </summary>
        /// <param name="other">Object which will be compared to this.</param>
        /// <returns>Bool value indicating if the two objects are equal</returns>
        public bool Equals(Video other)
        {
            // If parameter is null, return false.
            if (other == null) { return false; }

            // Every property takes part, including UploadDate to the exact tick and the
            // application name and colour; the static String.Equals compares ordinally and treats
            // two null strings as equal.
            return (Id == other.Id) && (ApplicationId == other.ApplicationId) && (String.Equals(Title, other.Title)) &&
                (String.Equals(ShortDescription, other.ShortDescription)) && (String.Equals(Description, other.Description)) && (String.Equals(ActionName, other.ActionName)) && (String.Equals(ActionUrl, other.ActionUrl)) &&
                (String.Equals(Source, other.Source)) && (String.Equals(Thumbnail, other.Thumbnail)) && (UploadDate == other.UploadDate) && (String.Equals(AccentColor, other.AccentColor)) && (String.Equals (ApplicationName, other.ApplicationName)) &&
                (IsActive == other.IsActive) && (String.Equals(VideoHash, other.VideoHash)) && (String.Equals(ThumbnailHash, other.ThumbnailHash));
        }

        /// <summary>
        /// Returns if 2 objects are equal (deep equality)
        /// </summary>
        /// <param name="obj">Object which will be compared to this.</param>
        /// <returns>Bool value indicating if the two objects are equal</returns>
        public override bool Equals(Object obj)
        {
            // If parameter is null, return false.
            if (obj == null) { return false; }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, obj)) { return true; }

            // If types do not match, return false.
            if (obj.GetType() != this.GetType()) { return false; }

            // Return true if the fields match:
            Video p = obj as Video;
            // The type was checked above, so the cast always succeeds here.
            return Equals(p);
        }
        /// <summary>
        /// Object.Equals handles nulls first (two nulls are equal, one null is not) and only then
        /// calls the overridden Equals, so == means value equality; it also lets the null test in
        /// Equals(Video) run without recursing.
        /// </summary>
        public static bool operator ==(Video x, Video y)
        {
            return Object.Equals(x, y);
        }

        /// <summary>
        /// Defined through == so the two operators always agree.
        /// </summary>
        public static bool operator !=(Video x, Video y)
        {
            return !(x == y);
        }

        #endregion
    }
}
