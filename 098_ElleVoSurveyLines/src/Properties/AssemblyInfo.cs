using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("098_ElleVoSurveyLines.Tests")]
