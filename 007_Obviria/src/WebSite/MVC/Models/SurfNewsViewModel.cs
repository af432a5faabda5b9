/*
 * Prepares the surf news widget: a list of RSS posts, each paired with its thumbnail layout
 * values, plus the URL of a thumbnail image built from the Widget controller's SurfNewsBitmap
 * action. Each post model exposes the post's title, content, link and GUID, and a date label in
 * Paris time.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WebSite.Business.Rss;
using System.Collections.Generic;

namespace Obviria.WebSite.MVC.Models
{
    public class SurfNewsViewModel
    {
        public string ThumbnailImageUrl { get; private set; }
        public List<RssPostViewModel> Items { get; set; }

        public SurfNewsViewModel(List<RssPostViewModel> items, IUrlHelperFumiste urlHelper)
        {
            this.Items = items;
            // The route value a = -1 is passed unchanged to the SurfNewsBitmap action on the
            // Widget controller.
            this.ThumbnailImageUrl = urlHelper.Action("SurfNewsBitmap", "Widget", new { a = -1 });
            
        }

    }

    public class RssPostViewModel
    {
        public RssPost RssPost {get;set;}
        public Rectangle2D PositionInThumb { get; set; }
        public int NumberOfLinesInTitle { get; set; }
        public string OneOrTwoLinesTitle { get; set; }

        /// <summary>
        /// Layout values such as the rectangle, the line count and the pre-split title are supplied
        /// by the caller and stored as given.
        /// </summary>
        public RssPostViewModel(RssPost post, Rectangle2D positionInThumb,int numberOfLinesInTitle,string oneOrTwoLinesTitle)
        {
            this.RssPost = post;
            this.PositionInThumb = positionInThumb;
            this.NumberOfLinesInTitle = numberOfLinesInTitle;
            this.OneOrTwoLinesTitle = oneOrTwoLinesTitle;
        }

        public string Cartouche
        {
            get
            {
                UnfinishedCode.DatesUtcLocal("Attention, on est en heure de paris, en dur");
       
                // Converts the post's UTC date into Paris local time with SuperTimeZone.Paris and
                // formats it with the flags false and true.
                return SuperDate.FromUtcDate(SuperTimeZone.Paris, this.RssPost.Date).Formatte(false, true);
            }
        }



        public string Title
        {
            get
            {
                return this.RssPost.Title;
            }
        }

        public string Content
        {
            get
            {
                return this.RssPost.Content;
            }
        }

        public string FooterLinkText
        {
            get
            {
                return "Lire la suite...";
            }
        }

        public string FooterLinkUrl
        {
            get
            {
                return this.RssPost.Link;
            }
        }

        public string GUID
        {
            get
            {
                // Requires RssPost.GUID to be non-null, because ToString is called on it directly.
                return this.RssPost.GUID.ToString();
            }
        }
    }
}
