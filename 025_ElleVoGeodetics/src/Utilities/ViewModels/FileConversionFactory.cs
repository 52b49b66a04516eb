/*
 * Picks the file conversion for a source and target pair by matching both runtime types. Each of
 * the two source kinds pairs with each of the two target kinds, giving four conversion classes,
 * and every one of them receives the same geodesy.
 */
using ElleVo.Geodetics.Models;
using System;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal static class FileConversionFactory
    {
        public static IFileConversion Create(IFileConversionSource source, IFileConversionTarget target, IGeodesy geodesy)
        {
            // Type patterns never match null, so a null source or target falls through the breaks
            // to the exception below. So does any other implementation of the interfaces.
            switch (source)
            {
                case Geographic2DFileConversionSource geoSource:
                    switch (target)
                    {
                        case Geographic2DFileConversionTarget geoTarget:
                            return new Geographic2DToGeographic2DFileConversion(geoSource, geoTarget, geodesy);
                        case Projected2DFileConversionTarget projTarget:
                            return new Geographic2DToProjected2DFileConversion(geoSource, projTarget, geodesy);
                    }
                    break;
                case Projected2DFileConversionSource projSource:
                    switch (target)
                    {
                        case Geographic2DFileConversionTarget geoTarget:
                            return new Projected2DToGeographic2DFileConversion(projSource, geoTarget, geodesy);
                        case Projected2DFileConversionTarget projTarget:
                            return new Projected2DToProjected2DFileConversion(projSource, projTarget, geodesy);
                    }
                    break;
            }

            throw new ArgumentException("Conversion not supported");
        }
    }
}
