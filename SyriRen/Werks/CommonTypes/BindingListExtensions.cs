using System.Collections.Generic;
using System.ComponentModel;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.CommonTypes
{
    public static class BindingListExtensions
    {
        /// <summary>
        /// Merge data from <paramref name="sourceModels"/> into <paramref name="targetModels"/>.
        /// </summary>
        /// <remarks>
        /// Behavior:
        /// Merge data of <paramref name="targetModels"/> (if any) with <paramref name="sourceModels"/>:
        /// - if no data at <paramref name="targetModels"/> -- copy clones of all items from <paramref name="sourceModels"/>;
        /// - if no data at <paramref name="sourceModels"/> -- clear <paramref name="targetModels"/>;
        /// - if both items have some object -- do refresh of the current item from the source (no search in other items, no replacement);
        /// - if only the source has an item -- add a clone of it to the target;
        /// - if only the target has an item -- remove it.
        /// </remarks>
        public static void MergeWith<TModel>(
            this BindingList<TModel> targetModels,
            IList<TModel> sourceModels,
            bool fullRefresh = true)
            where TModel: class, IItemViewModel
        {
            ContractHelper.ThrowExceptionIfAnyNull(targetModels, sourceModels);

            // An empty target is filled with clones, so later edits to the target never touch the
            // source models.
            if (targetModels == null || targetModels.Count == 0)
            {
                foreach (var item in sourceModels)
                {
                    targetModels.Add((TModel)item.Clone());
                }
            }
            else
            {
                if (sourceModels.Count == 0)
                {
                    targetModels.Clear();
                    return;
                }

                // Copies the source before merging because UpdateCore clears the list it receives;
                // the caller's list stays intact.
                var items = new List<TModel>(sourceModels.Count);
                for (var index = 0; index < sourceModels.Count; index++)
                {
                    items.Add(sourceModels[index]);
                }

                if (items.Count == 0)
                {
                    targetModels.Clear();
                    return;
                }

                UpdateCore(targetModels, items, fullRefresh);
            }
        }

        private static void UpdateCore<TModel>(
            BindingList<TModel> targetModels,
            IList<TModel> sourceModels,
            bool fullRefresh)
            where TModel: class, IItemViewModel
        {
            var sourceModelsCount = 0;
            var targetModelsCount = 0;

            var sourceModelsRemain = true;
            var targetModelsRemain = true;

            do
            {
                // Past the end of either list the missing side reads as null, which picks the add
                // or remove branch below.
                var targetModel = targetModelsRemain ? targetModels[targetModelsCount] : default(TModel);
                var sourceModel = sourceModelsRemain ? sourceModels[sourceModelsCount] : default(TModel);

                if (sourceModel == null)
                {
                    // The target index is not advanced after RemoveAt, because the next item
                    // shifts into this slot.
                    targetModels.RemoveAt(targetModelsCount);
                }
                else if (targetModel == null)
                {
                    // A clone is appended; both counters advance because the target grew by one.
                    targetModels.Add((TModel)sourceModel.Clone());

                    sourceModelsCount++;
                    targetModelsCount++;
                }
                else
                {
                    // Items are matched purely by position, so a reordered source refreshes each
                    // slot with a different model rather than moving items.
                    targetModel.Refresh(sourceModel, fullRefresh);

                    sourceModelsCount++;
                    targetModelsCount++;
                }

                // Counts are re-read each pass, since removals shrink the target. Example: target
                // 3, source 1: refresh slot 0, then remove twice at index 1.
                targetModelsRemain = targetModelsCount < targetModels.Count;
                sourceModelsRemain = sourceModelsCount < sourceModels.Count;
            } while (targetModelsRemain || sourceModelsRemain);

            sourceModels.Clear();
        }
    }
}
