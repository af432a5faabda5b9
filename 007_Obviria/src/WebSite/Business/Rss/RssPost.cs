/*
 * Holds posts read from an RSS feed and the images attached to them, and merges freshly fetched
 * batches into an existing collection. A post owns its downloaded bitmaps: DownloadImages fills
 * them lazily and Dispose releases them. RssPostCollection.MergeFromOther adds the incoming posts,
 * drops entries that IsProbablySame matches by title or link, and hands the dropped ones back to
 * the caller for disposal. DownloadImagesWhenNeeded then fetches images only for posts whose first
 * image is still empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.IO;
using GenDrawing;
using Newtonsoft.Json;
using Obviria.Core.Data;

namespace Obviria.WebSite.Business.Rss
{
    [DebuggerDisplay("{Uri} Vidéo:{IsAVideo}")]
    public class RssImage
    {
        public Uri Uri { get; set; }

        /// <summary>
        /// Kept out of JSON, so a deserialized image carries only its Uri and IsAVideo, and its
        /// bitmap has to be downloaded again.
        /// </summary>
        [JsonIgnore]
        public GenBitmap Image { get; set; }
        public bool IsAVideo { get; set; }
    }
    [DebuggerDisplay("{Title} {Date} {Link} Content:{string.IsNullOrEmpty(Content)?\"NO\":\"YES\"} Images:{Images.Count}")]
    public class RssPost : IDisposable
    {
        

        public Guid GUID { get; set; }
            
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime Date { get; set; }
        public String Link { get; set; }

        //only contains the images we want to dl.
        public List<RssImage> Images { get; private set; }

        public RssPost()
        {
            // Each new post gets a fresh random GUID that does not come from the feed content, so
            // two reads of the same item get different GUIDs.
            this.GUID = Guid.NewGuid();
            this.Date = new DateTime();
            this.Images = new List<RssImage>();
        }
        /// <summary>
        /// Disposes every loaded bitmap and then clears the fields. After this Images is null, so
        /// the post should not be used again.
        /// </summary>
        public void Dispose()
        {
            foreach (var x in this.Images)
            {
                if ((object)x.Image != null)
                    x.Image.Dispose();
                x.Image = null;
            }
            this.Images.Clear();
            this.Images = null;
            this.Link = null;
            this.Title = null;
            this.Content = null;
            this.Date = DateTime.MinValue;
        }

        public bool ImagesDownloaded
        {
            get
            {
                // A post without images counts as already downloaded, which keeps it out of
                // DownloadImagesWhenNeeded.
                if (this.Images.Count == 0)
                    return true;

                // Only the first image is checked, so a post whose first download succeeded but a
                // later one failed still reads as downloaded.
                return (object)this.Images[0].Image != null;
            }
        }

        /// <summary>
        /// Downloads each image whose bitmap is still null, one after another on the calling
        /// thread. Returns true if this call loaded at least one image. A failed download is logged
        /// and leaves the bitmap null, so a later call tries it again.
        /// </summary>
        public bool DownloadImages()
        {
            bool bRet = false;
            if (this.Images != null)
            {
                foreach (var img in this.Images)
                {
                    if ((object)img.Image == null)
                    {
                        Obviria.Core.Data.Logger.Info("Will Download Image from RSS Post " + img.Uri.AbsoluteUri);

                        try
                        {
                            using (WebClient wc = new WebClient())
                            {
                                MemoryStream ws = new MemoryStream(wc.DownloadData(img.Uri.AbsoluteUri)); //hell it is synchrone

                                img.Image = GenBitmap.FromStream(ws);
                                bRet = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Obviria.Core.Data.Logger.Error("Download image Failed", ex);
                        }
                    }
                }
            }

            return bRet;
        }
        /// <summary>
        /// Parses with the current culture and stores the result in UTC. An unparsable string is
        /// swallowed and leaves Date unchanged.
        /// </summary>
        public void SetDateFromString(string date)
        {
            try
            {
                Date = System.Convert.ToDateTime(date);
                // A parsed value with no offset or kind is treated as local time by
                // ToUniversalTime.
                Date = Date.ToUniversalTime();
            }
            catch
            {
            
            }
        }

        public enum RssPostMatch
        {
            DifferentPost = 0,
            SamePostButUpdateNeeded,
            SamePost
        }

        /// <summary>
        /// Compares Link and Title with ordinal string equality. Both equal gives SamePost, exactly
        /// one equal gives SamePostButUpdateNeeded, and neither gives DifferentPost. For example,
        /// the same title with a new link yields SamePostButUpdateNeeded.
        /// </summary>
        public RssPostMatch IsProbablySame(RssPost other)
        {
            bool bLink = this.Link == other.Link;
            bool bTitle = this.Title == other.Title;

            RssPostMatch ret;
            if (bTitle && bLink)
            {
                ret = RssPostMatch.SamePost;
            }
            else if (bTitle || bLink)
            {
                ret = RssPostMatch.SamePostButUpdateNeeded;
            }
            else
            {
                ret = RssPostMatch.DifferentPost;
            }

            return ret;
        }
    }

    public class RssPostCollection : List<RssPost>
    {
        public RssPostCollection()
        {

        }

        /// <summary>
        /// Shallow copy: the new collection holds the same RssPost instances, so disposing a post
        /// through one list affects the other.
        /// </summary>
        public static RssPostCollection CopyFrom(RssPostCollection other)
        {
            RssPostCollection ret = new RssPostCollection();
            ret.AddRange(other);
            return ret;
        }

        /// <summary>
        /// Counts, across all posts, the images whose bitmap is loaded and the images whose bitmap
        /// is still null.
        /// </summary>
        public void BitmapFillingStats(out int numberOfBitmapsFilled, out int numberOfBitmapsEmpty)
        {
            numberOfBitmapsFilled = 0;
            numberOfBitmapsEmpty = 0;

            foreach (var itrPost in this)
            {
                foreach (var itrBitmap in itrPost.Images)
                {
                    if ((object)itrBitmap.Image != null)
                        numberOfBitmapsFilled += 1;
                    else
                        numberOfBitmapsEmpty += 1;
                }
            }
        }
        public RssPostCollection(List<RssPost> posts)
        {
            this.AddRange(posts);
        }

        /// <summary>
        /// Sorts both lists newest first and appends each incoming post whose title and content
        /// match no existing post. It then removes duplicates and sorts again. Incoming posts
        /// skipped at the first step are neither added nor put in postsToDispose, so the caller
        /// keeps them.
        /// </summary>
        public void MergeFromOther(List<RssPost> otherPosts, out List<RssPost> postsToDispose)
        {
            //create a merge between this and other, 
            //if they have different title, append them
            //IF they have same title and same content, ignore the new one
            this.Sort(new Comparison<RssPost>((postA, postB) =>
            {
                // Negating the comparison orders by descending date, newest post first.
                return -postA.Date.CompareTo(postB.Date);

            }));
            // Sorts the caller's list in place as a side effect.
            otherPosts.Sort(new Comparison<RssPost>((postA, postB) =>
            {
                return -postA.Date.CompareTo(postB.Date);

            }));

            postsToDispose = new List<RssPost>();
            List<RssPost> newPosts = new List<RssPost>();
            {
                // Presence here is judged by title and content, while the duplicate pass below
                // judges by title or link.
                foreach (var itrOtherPost in otherPosts)
                {
                    bool sameAlreadyThere = false;

                    foreach (var itrThisPost in this)
                    {
                        bool isSame = itrThisPost.Title == itrOtherPost.Title && itrThisPost.Content == itrOtherPost.Content;
                        sameAlreadyThere |= isSame;
                    }
                    if (!sameAlreadyThere)
                    {
                        newPosts.Add(itrOtherPost);
                    }
                }

                foreach (var itrNewPost in newPosts)
                {
                    Add(itrNewPost);
                }

                //remove the doubles
                bool dirty = false;
                // Repeats until a full pass finds no pair that matches by title or link. New posts
                // were appended after the existing ones, so in a matching pair the earlier entry
                // at i is removed and the later one kept, and an incoming post replaces the stored
                // one. Example: stored A (title T, link L1) and incoming B (title T, link L2)
                // differ in content. B is appended, the pair gives SamePostButUpdateNeeded, and A
                // moves to postsToDispose.
                do
                {
                    dirty = false;
                    int count = Count;

                    for (int i = 0; i < count && !dirty; i++)
                    {
                        for (int k = i + 1; k < count; k++)
                        {
                            var postA = this[i];
                            var postB = this[k];

                            RssPost.RssPostMatch matchResult = postA.IsProbablySame(postB);
                            //if title same && same link =>above is same(true);
                            //if title same OR link same => the under is same, updated for bitmaps(2);
                            //if title different and link different => postB is different (3)

                            if (matchResult != RssPost.RssPostMatch.DifferentPost)
                            {
                                postsToDispose.Add(postA);
                                RemoveAt(i);
                                dirty = true;
                                // The scan restarts because RemoveAt shifts the indices and the
                                // Count cached above is now stale.
                                break;
                            }
                        }
                    }

                } while (dirty);
                

                // Restores newest-first order after the append.
                Sort(new Comparison<RssPost>((postA, postB) =>
                {
                    return -postA.Date.CompareTo(postB.Date);

                }));
            }
            


        }


        /// <summary>
        /// Picks the posts whose ImagesDownloaded is false and downloads them in parallel, one post
        /// per task. Parallel.ForEach returns only after every post has been processed. Images
        /// inside one post are still fetched one at a time.
        /// </summary>
        public void DownloadImagesWhenNeeded()
        {
            Obviria.Core.Data.Logger.Info("Will RssPostCollection.DownloadImagesWhenNeeded()");
            List<RssPost> postsNotDownloaded = new List<RssPost>();

            foreach (var itrPost in this)
            {
                if (!itrPost.ImagesDownloaded)
                {
                    postsNotDownloaded.Add(itrPost);
                }
            }

            System.Threading.Tasks.Parallel.ForEach(postsNotDownloaded, rssPost =>
            {
                rssPost.DownloadImages();
            });
        }
    }
}
