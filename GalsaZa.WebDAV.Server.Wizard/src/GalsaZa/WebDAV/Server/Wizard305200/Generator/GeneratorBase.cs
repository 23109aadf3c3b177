using System;

using GalsaZa.WebDav.Server.SampleGenerator;


namespace GalsaZa.WebDAV.Server.Wizard305200.Generator
{
    /// <summary>
    /// Base class for generators.
    /// </summary>
    public abstract class GeneratorBase
    {

        /// <summary>
        /// One parameter object per generator, created with the instance; derived constructors fill
        /// it in before Generate runs.
        /// </summary>
        readonly ProcessingParams prms = new ProcessingParams();
        /// <summary>
        /// Object containing generation parameters.
        /// </summary>
        public ProcessingParams Params
        {
            get
            {
                return prms;
            }
        }

        /// <summary>
        /// Method is called by generator after the user accepts the data.
        /// </summary>
        /// <param name="logMessage">Messages are written to this stream.</param>
        public abstract void Generate(Action<string> logMessage);
    }
}
