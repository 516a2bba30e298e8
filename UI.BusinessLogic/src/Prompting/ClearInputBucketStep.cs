/*
 * Prompt step that, when it begins, deletes every Cubby child of one or more input buckets with a
 * single DeleteCommand. The single-bucket constructor wraps its delegate into a one-item sequence.
 * Buckets are resolved only in OnBegin, so the step empties whatever the delegate returns at that
 * time.
 */
using GARSALIA.Core;
using GARSALIA.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Clears everything in the input bucket
    /// </summary>
    public class ClearInputBucketStep : PromptStepBase
    {
        private readonly Func<IEnumerable<InputBucket>> _buckets;

        private DeleteCommand _clearInputs;

        public ClearInputBucketStep(Func<InputBucket> bucket) : this(() => bucket.Invoke().Yield())
        {
        }

        public ClearInputBucketStep(Func<IEnumerable<InputBucket>> buckets)
        {
            _buckets = buckets;
        }

        protected override Interfaces.Prompting.IPromptStep OnMakeCopy()
        {
            // The copy shares the same delegate, so it clears the buckets as resolved when the
            // copy itself begins.
            return new ClearInputBucketStep(_buckets);
        }

        protected override async Task OnBegin()
        {
            // Null buckets are skipped and only children that are Cubby instances are collected;
            // the query is deferred, so it is evaluated when DeleteCommand enumerates it.
            var children = _buckets.Invoke().Where(t => t != null).SelectMany(t => t.Children.OfType<Cubby>());

            _clearInputs = new DeleteCommand(Facade, children, DeletionMode.Default);
            await _clearInputs.Run();
        }
    }
}
