/*
 * Turns raw M3D and M4D bytes into toolbox descriptor objects and finds a named data item inside
 * an M4D descriptor. Null input yields null, and any exception while loading is logged as a
 * warning with the article identifier and also yields null, so callers get null rather than an
 * exception.
 */
using System;
using System.Linq;
using Dial.Infrastructure.Logging;
using Dial.PhotometryExport.Import.Structure.Abstractions.Handlers;
using M3DToolBox.Abstract;
using M3DToolBox.Impl;

namespace Dial.PhotometryExport.Import.Structure.Handlers
{
    /// <inheritdoc cref="IModelHandler"/>
    public class ModelHandler : IModelHandler
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The public constructor builds a logger scoped to this type from the factory; the
        /// internal one below takes a ready logger.
        /// </summary>
        public ModelHandler(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateForType<ModelHandler>();
        }

        internal ModelHandler(ILogger logger)
        {
            _logger = logger;
        }

        /// <inheritdoc/>
        public IM4dDescr LoadM4DDescr(byte[] m4dFile, string articleIdentifier)
        {
            IM4dDescr m4dDescr = null;

            if (m4dFile != null)
            {
                try
                {
                    m4dDescr = new M4dDescr();
                    m4dDescr.LoadFile(m4dFile);
                }
                catch (Exception e)
                {
                    _logger.Warn(e, $"M4D file could not be read for article {articleIdentifier}");
                    // Resetting to null keeps a partly loaded descriptor from a failed LoadFile
                    // from being returned.
                    m4dDescr = null;
                }
            }

            return m4dDescr;
        }

        /// <inheritdoc/>
        public IM3dDescr LoadM3DDescr(byte[] m3dFile, string articleIdentifier)
        {
            IM3dDescr m3dDescr = null;

            if (m3dFile != null)
            {
                try
                {
                    m3dDescr = new M3dDescr();
                    m3dDescr.LoadFile(m3dFile);
                }
                catch (Exception e)
                {
                    _logger.Warn(e, $"M3D file could not be read for article {articleIdentifier}");
                    // Same reset as for M4D, so a failed load gives null.
                    m3dDescr = null;
                }
            }

            return m3dDescr;
        }

        /// <inheritdoc/>
        public IM3dDescr GetMatchingDataItemDescr(IM4dDescr m4dDescr, string partName)
        {
            IM3dDescr dataItemDescr = null;
            if (m4dDescr != null)
            {
                // Name matching is exact and case-sensitive; with duplicate names the first data
                // item wins, and no match gives null.
                dataItemDescr = m4dDescr.DataItems.FirstOrDefault(x => x.Name == partName);
            }
            return dataItemDescr;
        }
    }
}
