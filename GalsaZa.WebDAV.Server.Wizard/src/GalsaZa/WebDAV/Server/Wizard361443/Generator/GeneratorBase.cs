/*
 * Base for generators: each owns one ProcessingParams, filled in by the wizard steps, and
 * implements Generate, whose true result means success.
 */
using System;
using EnvDTE;
using GalsaZa.WebDav.Server.SampleGenerator;

namespace GalsaZa.WebDAV.Server.Wizard361443.Generator
{
    public abstract class GeneratorBase
    {
        private readonly ProcessingParams prms = new ProcessingParams();
        public ProcessingParams Params {
            get { return prms; }
        }
        
        public abstract bool Generate(Action<string> logMessage, object view);
    }
}
