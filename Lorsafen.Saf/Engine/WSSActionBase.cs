using Microsoft.SharePoint;
using Lorsafen.Saf.Engine.Report;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Base of the SharePoint actions: they work on TargetWeb, the context's web (or its site
    /// collection's root web at Site scope), and keep their undo state in that web's property bag.
    /// </summary>
    public abstract class WSSActionBase<T> : ActionBase<T> where T : WSSEntityBase
    {
        private SafContext context;
        private SPScope scope = SPScope.Web;

        protected SPScope Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        protected SPWeb TargetWeb
        {
            get
            {
                if (context == null)
                    return null;
                return scope == SPScope.Site ? context.Site.RootWeb : context.Web;
            }
        }

        public override IProgressReport Do(SafContext context)
        {
            this.context = context;
            return base.Do(context);
        }

        public override IProgressReport Undo(SafContext context)
        {
            this.context = context;
            return base.Undo(context);
        }

        /// <summary>
        /// Writes the value, serialised, to the web's property bag, replacing any earlier one.
        /// </summary>
        protected void SaveProperty(SPWeb web, string key, object value)
        {
            web.AllProperties[key] = SerialisationHelper.Serialize(value);
            web.Update();
        }

        /// <summary>
        /// Reads a value that SaveProperty wrote; the type's default when there is none.
        /// </summary>
        protected TV GetProperty<TV>(SPWeb web, string key)
        {
            string value = web.AllProperties[key] as string;
            return value == null ? default(TV) : SerialisationHelper.Deserialize<TV>(value);
        }

        protected void DeleteProperty(SPWeb web, string key)
        {
            web.AllProperties.Remove(key);
            web.Update();
        }
    }
}
