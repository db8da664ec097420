/*
 * Reconciles a list of view items with an ordered list of models, reusing items whose model
 * matches and returning a new array ordered like the models. SoftUpdate settles the empty cases;
 * UpdateCore walks both lists by position, using the supplied delegates to read an item's model,
 * create or update an item, and hand unused items to the deleter.
 */
namespace SyriRen.Werks.CommonTypes
{
    using System;
    using System.Collections.Generic;


    using SyriRen.Werks.Controls;
    using SyriRen.Werks.Utilities;

    public class UIItemsListUpdater<TTarget, TSource>
        where TTarget: class
        where TSource: IItemViewModel
    {
        /// <summary>
        /// UpdateCore also calls this with null for padding slots past the end of the target list,
        /// so it must accept null.
        /// </summary>
        private readonly Func<TTarget, TSource> m_modelGetter;
        private readonly Func<TSource, TTarget> m_itemCreator;
        private readonly Action<TTarget, TSource> m_itemUpdater;
        private readonly Action<IList<TTarget>> m_itemsDeleter;

        public UIItemsListUpdater(
            Func<TTarget, TSource> modelGetter,
            Action<TTarget, TSource> itemUpdater,
            Func<TSource, TTarget> itemCreator,
            Action<IList<TTarget>> itemsDeleter = null)
        {
            ContractHelper.ThrowExceptionIfAnyNull(
                modelGetter,
                itemCreator,
                itemUpdater);

            m_modelGetter = modelGetter;
            m_itemCreator = itemCreator;
            m_itemUpdater = itemUpdater;
            // A no-op default lets UpdateCore call the deleter unconditionally.
            m_itemsDeleter = itemsDeleter ?? (removedItems => { });
        }

        public TTarget[] SoftUpdate(IList<TTarget> targetItems, IList<TSource> sourceModels)
        {
            if (sourceModels == null)
            {
                throw new ArgumentNullException("sourceModels");
            }

            // Existing target items are not passed to the deleter in this case.
            if (sourceModels.Count == 0)
            {
                return new TTarget[0];
            }

            // With nothing to reuse, each model gets a new item, in source order.
            if (targetItems == null
                || targetItems.Count == 0)
            {
                var resultArray = new TTarget[sourceModels.Count];
                for (var index = 0; index < sourceModels.Count; index++)
                {
                    resultArray[index] = m_itemCreator(sourceModels[index]);
                }

                return resultArray;
            }

            return UpdateCore(targetItems, sourceModels);
        }

        private TTarget[] UpdateCore(IList<TTarget> targetItems, IList<TSource> sourceModels)
        {
            var finalItemsCount = sourceModels.Count;
            // Both arrays are padded to the longer length so one index walks them together; padded
            // slots are null or default and drive the create and delete cases below.
            var maxArrayLength = Math.Max(finalItemsCount, targetItems.Count);

            var targetItemsArray = new TTarget[maxArrayLength];
            var sourceModelsArray = new TSource[maxArrayLength];

            targetItems.CopyTo(targetItemsArray, 0);
            sourceModels.CopyTo(sourceModelsArray, 0);

            var deleteList = new List<TTarget>(maxArrayLength);

            for (var index = 0; index < maxArrayLength; index++)
            {
                var currentModel = m_modelGetter(targetItemsArray[index]);
                var iteratorModel = sourceModelsArray[index];

                // A target past the end of the models is queued for deletion; Trim drops its slot
                // from the result.
                if (iteratorModel == null)
                {
                    deleteList.Add(targetItemsArray[index]);
                    continue;
                }

                if (currentModel == null)
                {
                    targetItemsArray[index] = m_itemCreator(iteratorModel);
                    continue;
                }

                if (currentModel.Equals(iteratorModel))
                {
                    m_itemUpdater(targetItemsArray[index], iteratorModel);
                    continue;
                }

                var foundAndUpdatedIndex = -1;
                // A matching view further on is swapped into place, and the displaced view is
                // handled when the loop reaches its new slot. Example: targets [A,B,C], models
                // [C,A] become [C,B,A], then [C,A,B]; B is deleted and Trim returns [C,A].
                var globalSearchIndex = IndexOfViewForModel(iteratorModel, targetItemsArray, index + 1);
                if (globalSearchIndex >= 0)
                {
                    // слишком плохо, значит нам в основном списке попался нужный элемент, 
                    // меняем местами и чтобы не терять связи в массиве сорсов делаем подмену ссылки во вью
                    SwapItems(targetItemsArray, index, globalSearchIndex);
                    m_itemUpdater(targetItemsArray[index], iteratorModel);
                    continue;
                }

                // Views queued for deletion at earlier slots can still be reclaimed here.
                if ((foundAndUpdatedIndex = IndexOfViewForModel(iteratorModel, deleteList)) >= 0)
                {
                    targetItemsArray[index] = deleteList[foundAndUpdatedIndex];
                    deleteList.RemoveAt(foundAndUpdatedIndex);
                    m_itemUpdater(targetItemsArray[index], iteratorModel);
                    continue;
                }

                // No reusable view exists, so the current one is queued for deletion and replaced.
                deleteList.Add(targetItemsArray[index]);
                targetItemsArray[index] = m_itemCreator(iteratorModel);
            }

            Array.Resize(ref sourceModelsArray, 0);
            sourceModelsArray = null;

            // Runs after the walk, so views reclaimed from the list are not deleted.
            m_itemsDeleter(deleteList);

            deleteList.Clear();
            deleteList = null;


            return Trim(targetItemsArray, finalItemsCount);
        }

        /// <summary>
        /// Returns the first index at or after startIndex whose item's model equals the given
        /// model, skipping null models, or -1.
        /// </summary>
        private int IndexOfViewForModel(IItemViewModel model, IList<TTarget> targetItems, int startIndex = 0)
        {
            for (var i = startIndex; i < targetItems.Count; i++)
            {
                var currentItemModel = m_modelGetter(targetItems[i]);

                if (currentItemModel != null
                    && currentItemModel.Equals(model))
                {
                    return i;
                }
            }

            return -1;
        }
        
        private static void SwapItems(IList<TTarget> items, int index1, int index2)
        {
            var temp = items[index1];
            items[index1] = items[index2];
            items[index2] = temp;
        }

        /// <summary>
        /// Returns the same array when no padding was added, otherwise a copy of its first
        /// finalItemsCount slots.
        /// </summary>
        private static TTarget[] Trim(TTarget[] targetItems, int finalItemsCount)
        {
            if (targetItems.Length == finalItemsCount)
            {
                return targetItems;
            }

            var resultArray = new TTarget[finalItemsCount];
            Array.Copy(targetItems, resultArray, resultArray.Length);
            return resultArray;
        }
    }
}
