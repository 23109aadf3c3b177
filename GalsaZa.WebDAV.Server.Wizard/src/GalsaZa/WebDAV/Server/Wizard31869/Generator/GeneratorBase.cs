/*
 * Base for the wizard's generators: each owns one parameter object that the steps fill in before
 * Generate receives a log callback and view.
 */
using System;
using GalsaZa.WebDav.Server.SampleGenerator;


namespace GalsaZa.WebDAV.Server.Wizard31869.Generator
{
    public abstract class GeneratorBase
    {
        readonly ProcessingParams prms = new ProcessingParams();

        public abstract bool Generate(Action<string> logMessage, object view);

        public ProcessingParams Params
        {
            get { return prms; }
        }
    }
}
