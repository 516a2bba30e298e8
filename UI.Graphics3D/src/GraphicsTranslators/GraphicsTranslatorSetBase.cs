using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using GARSALIA.Core;
using System.Linq;
using System.Reflection;
using GARSALIA.GraphicsPanes;
using UI.Injection;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;

namespace UI.Graphics3D.GraphicsTranslators
{
    /// <summary>
    /// A pane's translators, one per supported type. An object is drawn by the translator of its
    /// own type or, failing that, of its nearest base type. Once shut down the set is inactive, and
    /// translators stop work in progress.
    /// </summary>
    public abstract class GraphicsTranslatorSetBase : IGraphicsTranslatorSet
    {
        /// <summary>Line colour on the screen background; set from the colour theme.</summary>
        public static Color PrimaryForegroundColor { get; private set; } = Color.White;

        /// <summary>Line colour on the printing background of reports and drawings.</summary>
        public static Color ReportingForegroundColor { get; private set; } = Color.Black;

        private readonly Dictionary<Type, IGraphicsTranslator> _translators = new Dictionary<Type, IGraphicsTranslator>();
        private readonly ConcurrentDictionary<Type, IGraphicsTranslator> _lookup = new ConcurrentDictionary<Type, IGraphicsTranslator>();

        public bool Active { get; private set; } = true;

        public bool? HighlightedOverride { get; set; }
        public bool? SelectedOverride { get; set; }
        public bool? IsDeemphasizedOverride { get; set; }
        public bool? VisibleOverride { get; set; }
        public bool? HitTestableOverride { get; set; }

        public IGraphicsDirectRequests GfxDirect { get; set; }
        public IGraphicsPane Pane { get; set; }

        /// <summary>Takes both foreground colours from the current theme's backgrounds.</summary>
        public static void UpdateColorsForNewTheme()
        {
            var theme = IoC.GetInstance<IColorThemeManager>();
            if (theme == null)
            {
                return;
            }
            PrimaryForegroundColor = theme.Graphics3DBackgroundColor.GetBlackOrWhiteWithMostContrast();
            ReportingForegroundColor = theme.Graphics3DBackgroundColorForPrinting.GetBlackOrWhiteWithMostContrast();
        }

        /// <summary>
        /// Makes one of each translator of this assembly marked with the attribute and attaches it
        /// to this set and the pane view model.
        /// </summary>
        protected void FindAndAttachTranslatorsWithAttribute(Type attrType, IGraphicsPaneViewModel paneVm)
        {
            var types = typeof(GraphicsTranslatorSetBase).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(GraphicsTranslatorBase).IsAssignableFrom(t) && t.IsDefined(attrType, false));
            foreach (var type in types)
            {
                var translator = (GraphicsTranslatorBase)Activator.CreateInstance(type, true);
                translator.TranslatorSet = this;
                translator.PaneVm = paneVm;
                _translators[translator.GetSupportedType()] = translator;
            }
        }

        public IGraphicsTranslator GetTranslatorForObject(object obj)
        {
            if (obj == null || !Active)
            {
                return null;
            }
            return _lookup.GetOrAdd(obj.GetType(), type =>
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    if (_translators.TryGetValue(t, out var translator))
                    {
                        return translator;
                    }
                }
                return null;
            });
        }

        public virtual void OnSceneUpdate(IReadOnlyDictionary<object, GraphicsEntitySet> gfxSetDict)
        {
        }

        public virtual void Shutdown()
        {
            Active = false;
        }
    }
}
