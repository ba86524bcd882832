/*
 * Picks the next promotion item from PromotionData.PromotionItems and records views in PlayerData.
 * SetupNextPromotionItem filters items by view count, view index, time since the last view, loaded
 * video and a custom check. It then takes the first remaining item with priority of 10000 or more,
 * or else draws one at random weighted by priority. Callers call Setup, check
 * IsNextPromotionItemAvailable, call GetNextPromotionItem, which records the view and saves, and
 * then ConsumeNextPromotionItem, which empties the slot.
 */
using System;
using Serializer;
using UnityEngine;

namespace Utils
{
    public class PromotionManager
    {
        private PromotionItem nextItem;

        public void Initialize()
        {
            PreloadItems();
        }

        public void PreloadItems()
        {
            foreach (var item in PromotionData.PromotionItems)
            {
                item.Preload();
            }
        }

        public void DismissPromotionItem()
        {
            UnityEngine.Object.FindObjectOfType<BobbleheadController>().Hide();
        }

        public bool IsNextPromotionItemAvailable()
        {
            return !(nextItem == null);
        }

        public void ConsumeNextPromotionItem()
        {
            nextItem = null;
        }

        public void SetupNextPromotionItem()
        {
            // The count of views so far; ShowItem assigns this count as each new view's index.
            int currentIndex = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItemsCount;

            int totalPriority = 0;
            PromotionItem highPriorityItem = null;

            var showableItems = new System.Collections.Generic.List<PromotionItem>();

            foreach (var item in PromotionData.PromotionItems)
            {
                PromotionSeenData seenData = null;

                if (SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems.ContainsKey(item.id))
                {
                    seenData = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems[item.id];
                }

                int viewCount = 0;
                int lastViewIndex = -1;
                // Items never seen measure their elapsed time from this fixed default instead of a
                // real view.
                DateTime lastViewTime = DateTime.Parse("2016-05-05");

                if (seenData != null)
                {
                    viewCount = seenData.times;
                    lastViewIndex = seenData.lastIndex;
                    lastViewTime = seenData.lastDateTime;
                }

                // maxViewCount
                if (item.maxViewCount > 0 && viewCount >= item.maxViewCount)
                {
                    // Reached when a positive cap has been met; a cap of 0 or less means no limit.
                    continue;
                }

                // minIndex
                if (currentIndex < item.minIndex)
                {
                    continue;
                }

                // minShowDelay
                if (item.id != 98)
                {
                    // Counts views of other items since this one's last view: last index 3 and
                    // current 6 give 2, so a minShowDelay of 3 skips the item; items never seen
                    // have index -1 and pass.
                    int indexDiff = currentIndex - lastViewIndex - 1;
                    if (lastViewIndex >= 0 && indexDiff < item.minShowDelay)
                    {
                        continue;
                    }
                }

                // minTimeBetweenShows
                TimeSpan delay = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime() - lastViewTime;
                // Truncated to whole seconds, because minTimeBetweenShows is compared in seconds.
                int delayInSeconds = (int)delay.TotalSeconds;

                if (delayInSeconds < item.minTimeBetweenShows)
                {
                    continue;
                }

                // Special video check for Youtube items

                if (item.video != null && item.loadedVideo == null)
                {
                    // An item that names a video stays out until loadedVideo has been set.
                    continue;
                }

                // custom checks

                if (item.canShow != null && !item.canShow())
                {
                    continue;
                }

                // Priority 10000 or more wins outright, and break takes the first such item in
                // list order.
                if (item.priority >= 10000)
                {
                    highPriorityItem = item;
                    break;
                }

                showableItems.Add(item);

                totalPriority += item.priority;
            }

            if (highPriorityItem != null)
            {
                nextItem = highPriorityItem;
                return;
            }

            // Draws 1..totalPriority and walks cumulative sums: priorities 2, 5 and 3 cover 1–2,
            // 3–7 and 8–10, so a draw of 6 picks the second item. With nothing showable the loop
            // finds nothing and nextItem keeps its previous value.
            int randomPriority = UnityEngine.Random.Range(1, totalPriority + 1);
            int sum = 0;

            for (int j = 0; j < showableItems.Count; j++)
            {
                PromotionItem item = showableItems[j];
                sum += item.priority;

                if (randomPriority <= sum)
                {
                    nextItem = item;
                    break;
                }
            }
        }

        public PromotionItem GetNextPromotionItem()
        {
            // Each call records a view and saves, so calling it twice counts two views.
            ShowItem();
            return nextItem;
        }

        void ShowItem()
        {
            PromotionSeenData seenData = null;

            // nextItem must be set here, so this should only follow a true
            // IsNextPromotionItemAvailable.
            if (SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems.ContainsKey(nextItem.id))
            {
                seenData = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems[nextItem.id];
            }

            if (seenData == null)
            {
                seenData = new PromotionSeenData();
                SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItems.Add(nextItem.id, seenData);
            }

            seenData.lastDateTime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
            // The post-increment gives the view the current count as its index and then raises the
            // count, e.g. count 4 stores index 4 and becomes 5.
            seenData.lastIndex = SingletonBase<GameManager>.Instance.PlayerData.seenPromotionItemsCount++;
            seenData.times++;

            // Saving after every view keeps the counts and times across restarts.
            SingletonBase<GameManager>.Instance.SaveGame();
        }
    }
}
