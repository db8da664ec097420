/*
 * Found videos in arrival order; AddNew appends a new item with the given id and returns it for
 * filling.
 */
using System.Collections.Generic;

namespace Syriren.Core.Types.VideoSearch
{
    public class VideoSearchResultItemCollection : List<VideoSearchResultItem>
    {
        public VideoSearchResultItem AddNew(string id)
        {
            VideoSearchResultItem item = new VideoSearchResultItem(id);
            Add(item);
            return item;
        }
    }
}
