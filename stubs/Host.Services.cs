// Stand-in for the host application's services: feature flags (Melmedex.Utilities,
// Melmedex.Study.Core.FeatureNames), message formatting (Melmedex.Core.Locale, no translation),
// the user-readable failure (Melmedex.Core.Commands) and the translation tables
// (Melmedex.Study.Core.Common.Helpers).
using System;
using System.Collections.Generic;
using System.IO;

namespace Melmedex.Utilities
{
    /// <summary>The host's feature flags, each off until the host turns it on.</summary>
    public class Features
    {
        private readonly Dictionary<string, FeatureState> _featureStates = new Dictionary<string, FeatureState>();

        public static Features Current { get; } = new Features();

        /// <summary>The one state of the named feature.</summary>
        public FeatureState GetFeatureState(string name)
        {
            if (!_featureStates.TryGetValue(name, out FeatureState featureState))
            {
                featureState = new FeatureState();
                _featureStates.Add(name, featureState);
            }
            return featureState;
        }
    }

    /// <summary>Whether a feature is on.</summary>
    public class FeatureState
    {
        public bool IsEnabled { get; set; }
    }
}

namespace Melmedex.Study.Core.FeatureNames
{
    public static class ModelManagerFeatureHelper
    {
        /// <summary>Whether the model manager integration feature is on.</summary>
        public static bool IsModelManagerEnabled()
        {
            return global::Melmedex.Utilities.Features.Current.GetFeatureState("AIM.ModelManagerIntegration").IsEnabled;
        }
    }
}

namespace Melmedex.Core.Locale
{
    public static class Message
    {
        /// <summary>Formats a message, without translation.</summary>
        public static string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}

namespace Melmedex.Core.Commands
{
    /// <summary>A failure whose message is shown to the user.</summary>
    public class UserReadableFailureException : Exception
    {
        public UserReadableFailureException(string message)
            : base(message)
        {
        }
    }
}

namespace Melmedex.Study.Core.Common.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>The path of a translation table: translations/name under the program's folder.</summary>
        public static string GetTranslationPath(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "translations", name);
        }

        /// <summary>Reads a translation table; a missing table throws.</summary>
        public static string LoadTranslation(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
