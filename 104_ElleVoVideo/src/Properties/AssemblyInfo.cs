using System.Runtime.CompilerServices;

// The QR detector, overlays and channel settings are internal; the part's tests reach them.
[assembly: InternalsVisibleTo("104_ElleVoVideo.Tests")]
