/*
 * Lists, adds and deletes videos and adds their localized texts; each write saves its own changes
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class VideoRepository: BasicRepository
    {
        public VideoRepository(string connectionString) : base(connectionString) { }


        public List<Video> GetAllVideos()
        {
            // Filters on IsActive and sorts by UploadDate descending, so the newest active video
            // comes first.
            return DataContext.Videos.Where(el => el.IsActive == true).OrderByDescending(el => el.UploadDate).ToList();
        }

        public void UploadVideo(Video video)
        {
            DataContext.Videos.Add(video);
            DataContext.SaveChanges();
        }

        public void UploadVideoLocalization(List<VideoLocalization> localizationList)
        {
            // All rows are added before one SaveChanges, so the whole batch is stored in a single
            // save.
            foreach (VideoLocalization vl in localizationList)
            {
                DataContext.VideoLocalizations.Add(vl);
            }
            DataContext.SaveChanges();
        }

        public void DeleteVideo(Guid id)
        {
            Video video=DataContext.Videos.FirstOrDefault(el=>el.Id==id);
            // An unknown id does nothing.
            if(video != null)
            {
                // File.Exists returns false for a null, empty or missing path, so a row without
                // files is still deleted.
                if(File.Exists(video.Source))
                {
                    File.Delete(video.Source);
                }
                if (File.Exists(video.Thumbnail))
                {
                    File.Delete(video.Thumbnail);
                }
                // ToList copies the localizations first, so removing them does not change the
                // collection being enumerated; they go in the same save as the video.
                DataContext.VideoLocalizations.RemoveRange(video.VideoLocalizations.ToList());
                DataContext.Videos.Remove(video);
                DataContext.SaveChanges();
            }
        }

    }
}
