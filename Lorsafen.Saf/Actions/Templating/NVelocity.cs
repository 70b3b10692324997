/*
 * Renders an NVelocity template file into text and, optionally, writes that text to a file.
 * IsValid runs first and sets both nullable flags to true when they are unset. DoAction then
 * builds a context from the run's action properties and the entity's own properties, renders the
 * template with a freshly configured engine, and stores the result in OutputText. When OutputFile
 * is given, the text is saved as UTF-8. A warning is returned for empty output, and for an
 * existing output file that may not be replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using Lorsafen.Saf.Actions.Entities;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using NVelocity;
using NVelocity.App;
using NVelocity.Context;

namespace Lorsafen.Saf.Actions.Templating
{
    [SafClass(
        ClassGuid =  "{156E17A5-A7BA-4e1f-8A48-1BC341A7C623}",
        Title = "NVelocity Template Generator", 
        ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation = false, 
        ContactAuthorEmail = "support@vendor.example",
        Summary = "This action requires a user defined collection and the name of an NVelocity Template, to create an instance of an outputted document. ",
        Remarks = "Please read about NVelocity on the <a href=\"http://www.castleproject.org/others/nvelocity/index.html\">Castle Project</a>")]    
    public class NVelocity : ActionBase<NVelocityInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, NVelocityInfo entity)
        {
            VelocityContext myVelocityContext = GetVelocityContext(entity, context);

            ////////We have a physical file for the template so we don't need an embedded resource.
            if (!string.IsNullOrEmpty(entity.TemplateFile))
            {
                // A missing template file throws instead of returning a status. With no
                // TemplateFile at all, nothing is rendered and Success is returned.
                if( !System.IO.File.Exists( entity.TemplateFile))
                {
                    throw new FileNotFoundException(entity.TemplateFile);                
                }
             
                entity.OutputText = Render(entity.TemplateFile, myVelocityContext);

                // An empty rendering leaves OutputText empty and writes no file, even when
                // OutputFile is set.
                if (string.IsNullOrEmpty(entity.OutputText))
                {
                    return ProcessStatus.Warning;
                }            

                if (string.IsNullOrEmpty(entity.OutputFile))
                    return ProcessStatus.Success;

                // ReplaceOutputFile blocks overwriting only when it is explicitly false; null
                // counts as allowed here, and IsValid sets it to true anyway. Otherwise the old
                // file is deleted before File.Create makes a new one.
                if (File.Exists(entity.OutputFile))
                {
                    // if we are not told to remove remove it.
                    if (!entity.ReplaceOutputFile.GetValueOrDefault() && entity.ReplaceOutputFile.HasValue)
                    {
                        TraceHelper.TraceInfo(TraceSwitch, "NVelocity", "Unable to Create file '{0}' as it already exits. Consider setting 'ReplaceOutputFile' to true.", entity.OutputFile);
                        return ProcessStatus.Warning;
                    }
                    File.Delete(entity.OutputFile);
                }

                using (FileStream fs = File.Create(entity.OutputFile))
                {
                    // The whole text is encoded as UTF-8 and written in one block, and the using
                    // block closes the stream even if the write fails.
                    Byte[] info = new UTF8Encoding(true).GetBytes(entity.OutputText);
                    fs.Write(info, 0, info.Length);
                }
            }

            return ProcessStatus.Success;
        }

        /// <summary>
        /// Returns true only if this call added no errors, found by comparing the list count before
        /// and after, so errors already in the list don't cause a failure. It also fills in
        /// defaults on the entity, which means validation changes the entity that DoAction later
        /// reads.
        /// </summary>
        protected override bool IsValid(SafContext context, NVelocityInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            var count = errors.Count;
            ValidateStringForNull(entity.TemplateFile, "NVelocityInfo.TemplateFile", ref errors);
            
            if( ! entity.IncludeSafProperties.HasValue )
                entity.IncludeSafProperties = true;

            if (!entity.ReplaceOutputFile.HasValue)
                entity.ReplaceOutputFile = true;            

            return (errors.Count == count);
        }

        private VelocityContext GetVelocityContext(NVelocityInfo entity,SafContext context )
        {
            VelocityContext myVelocityContext = new VelocityContext();

            // A null IncludeSafProperties acts like false here. Action properties go in first and
            // entity properties second, so when both use the same key, the entity's value is the
            // one the template sees.
            if (entity.IncludeSafProperties.HasValue)
            {
                if (entity.IncludeSafProperties.Value)
                {
                    foreach (string key in context.ActionProperties.Keys)
                    {
                        myVelocityContext.Put(key, context.ActionProperties[key]);
                    }                    
                }
            }

            foreach (string key in entity.Properties.Keys)
            {
                myVelocityContext.Put(key, entity.Properties[key]);
            }

            return myVelocityContext;
        }

        /// <summary>
        /// A new engine is built and initialised on every call. It is configured with
        /// assembly-qualified type names for its resource loader, resource manager and cache,
        /// introspector, parser pool, evaluate-context class and directive manager.
        /// </summary>
        private static string Render(string templateFile, IContext context)
        {
            VelocityEngine ve = new VelocityEngine();
            ve.AddProperty("file.resource.loader.class", "NVelocity.Runtime.Resource.Loader.FileResourceLoader, NVelocity, Version=1.0.3.0, Culture=neutral, PublicKeyToken=407dd0808d44fbdc");
            ve.AddProperty( "directive.manager", "Lorsafen.Saf.Actions.Templating.DirectiveManager;Lorsafen.Saf; Version=2.0.0.0; Culture=neutral; PublicKeyToken=182db3eac6a9e195");
            ve.AddProperty("resource.manager.class", "NVelocity.Runtime.Resource.ResourceManagerImpl, NVelocity, Version=1.0.3.0, Culture=neutral, PublicKeyToken=407dd0808d44fbdc");
            ve.AddProperty("resource.manager.cache.class", "NVelocity.Runtime.Resource.ResourceCacheImpl, NVelocity, Version=1.0.3.0, Culture=neutral, PublicKeyToken=407dd0808d44fbdc");
            ve.AddProperty("runtime.introspector.uberspect", "NVelocity.Util.Introspection.UberspectImpl, NVelocity, Version=1.0.3.0, Culture=neutral, PublicKeyToken=407dd0808d44fbdc");
            ve.AddProperty("directive.evaluate.context.class", "NVelocity.VelocityContext, NVelocity, Version=1.0.3.0, Culture=neutral, PublicKeyToken=407dd0808d44fbdc");
            ve.AddProperty("parser.pool.class", "NVelocity.Runtime.ParserPoolImpl, NVelocity, Version=1.0.3.0, Culture=neutral, PublicKeyToken=407dd0808d44fbdc");
    
            ve.Init();
            using (StringWriter outputTextWriter = new StringWriter())
            {
                // The template text is read straight from the file and handed to Evaluate, so the
                // file resource loader isn't used to find it. The string argument is the name used
                // in log and error messages.
                using( StreamReader myReader = new StreamReader( templateFile ) )
                {
                    ve.Evaluate(context, outputTextWriter, "Lorsafen.Actions.Templating.NVelocity", myReader);                                        
                }
                // Whatever the template wrote to the StringWriter is returned. A template that
                // writes nothing yields an empty string, which DoAction reports as a warning.
                return (outputTextWriter.GetStringBuilder().ToString());
            }
        }

        /// <summary>
        /// Helper method which fills the given extended properties object.
        /// </summary>
        /// <param name="extendedProperties">The extended properties.</param>
        /// <param name="resource">The resource.</param>
        /// <param name="append">If set to true [append].</param>
        private static void FillProperties(Commons.Collections.ExtendedProperties extendedProperties, Stream resource ,bool append ) 
        {
            try
            {
                // With append, the stream is loaded directly into the target. Otherwise it is
                // loaded into a separate instance and copied entry by entry with SetProperty, with
                // each key converted to a string. The finally block closes the stream even when
                // Load throws.
                if (append)
                {
                    extendedProperties.Load(resource);
                }
                else
                {
                    Commons.Collections.ExtendedProperties prop = new Commons.Collections.ExtendedProperties();
                    prop.Load(resource);
                    foreach (System.Collections.DictionaryEntry entry in prop)
                    {
                        extendedProperties.SetProperty(Convert.ToString(entry.Key), entry.Value);
                    }
                }
            }
            finally
            {
                resource.Close();
            }
        }        
    }// class
}// namespace
