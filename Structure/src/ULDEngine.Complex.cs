using System;
using System.Collections.Generic;
using System.Linq;
using Dial.Dialux.UnifiedLuminaireData;
using Newtonsoft.Json;
using Structure.ULDAccessories;
using Structure.ULDAccessories.Shared;
using StructureEnums;

namespace Structure
{
    public static partial class ULDEngine
    {
        /// <summary>
        /// Builds the ULD product of an article: its data items with their LEOs (photometry, one lamp
        /// data per equipment, filters), its name and number, and with WriteUserDefinedProperties its
        /// user properties. An article with a stored ULD file gives that ULD unless forceRecreate is set.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        internal static IProductDisp6 CreateComplexULD(Article article, bool allowInvalidPhotometries = false, bool forceRecreate = false)
        {
            IProductDisp6 product;
            File storedUld = article.ULDFile;

            if (storedUld != null && !forceRecreate)
            {
                product = CreateUldFromFileContent(storedUld);
            }
            else
            {
                ProductClass newProduct = new ProductClass();
                product = newProduct;

                // A recreated ULD takes the LEO geometry of the stored one for LEOs based on the
                // existing model, where the data item has no model file of its own.
                var storedLeoValues = storedUld != null
                    ? GetLeoGeometryValues(CreateUldFromFileContent(storedUld).DataItem.Cast<IDataItemDisp8>().ToList())
                    : new Dictionary<string, LeoGeometryValues>();

                int leoId = 0;
                foreach (DataItem dataItem in GetSortedDataItems(article))
                {
                    newProduct.AddDataItem(CreateDataItem(ref product, article, dataItem, storedLeoValues, allowInvalidPhotometries, ref leoId));
                }

                SetTexts(product.ArticleName, article, LanguageDependentInfoTypes.Name);
                SetTexts(product.ArticleNo, article, LanguageDependentInfoTypes.ProductionItemNumber);
            }

            product.ArticleID = article.ID;
            if (AutoGenerateHashedId)
                OverrideId(product, article);

            if (WriteUserDefinedProperties)
                AddUserProperties(product, article);

            return product;
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private static DataItemClass CreateDataItem(ref IProductDisp6 product, Article article, DataItem dataItem, Dictionary<string, LeoGeometryValues> storedLeoValues, bool allowInvalidPhotometries, ref int leoId)
        {
            DataItemClass uldDataItem = new DataItemClass();
            OverrideDataItemGeometryValues(dataItem, uldDataItem);

            var leoAssignments = new Dictionary<ILightEmittingObjDisp8, LEO>();
            foreach (LEO leo in dataItem.LEOList)
            {
                ILightEmittingObjDisp8 uldLeo = CreateLeo(leo, ++leoId, allowInvalidPhotometries);

                // The filter and the optional filters all join the LEO's filter relation.
                foreach (Filter filter in new[] { leo.Filter }.Concat(leo.FilterOptionals).Where(f => f?.SpectrumRef != null))
                    AddFilter(ref product, ref uldLeo, filter);

                if (leo.LightEmittingSurface.Emergency)
                    uldDataItem.AddEmergencyLightEmittingObj((ILightEmittingObj)uldLeo);
                else
                    uldDataItem.AddLightEmittingObj((ILightEmittingObj)uldLeo);

                leoAssignments.Add(uldLeo, leo);
            }

            // The model is the data item's M3D, else the article's M4D (its data item of the same
            // part name), else the stored ULD.
            File m3D = dataItem.Geo.M3D;
            File m4D = article.M4D;
            Dictionary<string, LeoGeometryValues> modelValues = storedLeoValues;
            if (UseM3DToolBox && leoAssignments.Count > 0 && m3D != null)
            {
                CorrectLeoSizesAndRotationM3D(leoAssignments, m3D);
                modelValues = GetLeoGeometryValuesFromM3D(m3D);
            }
            else if (UseM3DToolBox && leoAssignments.Count > 0 && m4D != null)
            {
                CorrectLeoSizesAndRotationM4D(leoAssignments, m4D);
                modelValues = GetLeoGeometryValuesFromM4D(m4D, string.IsNullOrEmpty(dataItem.Geo.PartName) ? null : dataItem.Geo.PartName);
            }

            OverrideLeoGeometryValues(leoAssignments, modelValues);
            return uldDataItem;
        }

        /// <summary>
        /// A LEO with the photometry's shape and size, the surface's position and rotation, and one lamp
        /// data per equipment, the default equipment (SortNo 0) first.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private static ILightEmittingObjDisp8 CreateLeo(LEO leo, int id, bool allowInvalidPhotometries)
        {
            PhotometricGeometry surface = leo.LightEmittingSurface;
            // A module whose channels agree on one photometry gives it to the LEO.
            File ldc = GetModuleLDC(leo.LampData?.Module) ?? surface.LDC;
            ldc = CorrectItablesInCaseAbsolutePhotometry(ldc, allowInvalidPhotometries);

            LightEmittingObjClass uldLeo = new LightEmittingObjClass();
            uldLeo.LoadFromSafearray(ldc.BinaryContent);
            uldLeo.ID = id;
            // The part name is the LEO's name in the model files.
            uldLeo.Name = (string.IsNullOrEmpty(surface.PartName) ? surface.GetName(0) : surface.PartName) ?? string.Empty;

            var assignment = new KeyValuePair<ILightEmittingObjDisp8, LEO>(uldLeo, leo);
            SetLeoPositionFromStructureLeo(assignment);
            SetLeoRotationFromStructureLeo(assignment);

            var lampDatas = new List<LampData> { leo.LampData };
            lampDatas.AddRange(leo.LampDataOptionals);
            foreach (LampData lampData in lampDatas.Where(l => l?.Equip != null).OrderBy(l => l.Equip.SortNo))
                uldLeo.AddLampData(CreateLampData(lampData));

            return uldLeo;
        }

        private static LampDataClass CreateLampData(LampData lampData)
        {
            Equipment equipment = lampData.Equip;
            LampDataClass uldLampData = new LampDataClass
            {
                NoLamps = equipment.NoLamps,
                TotalLoad = equipment.TotalLoad
            };

            if (lampData.Lamp != null)
            {
                LampDataObj values = lampData.Lamp.LampData ?? new LampDataObj();
                SetTexts(uldLampData.Name, lampData.Lamp, LanguageDependentInfoTypes.Name);
                SetTexts(uldLampData.ArticleNo, lampData.Lamp, LanguageDependentInfoTypes.ProductionItemNumber);
                SetTexts(uldLampData.Color, lampData.Lamp, LanguageDependentInfoTypes.LampColor);
                uldLampData.LampLoad = values.Power;
                uldLampData.TotalFlux = equipment.NoLamps * values.Flux;
                // "3000K" gives 3000.
                int.TryParse(new string((values.ColorTemperature ?? string.Empty).Trim().TakeWhile(char.IsDigit).ToArray()), out int colorTemperature);
                uldLampData.ColorTemperature = colorTemperature;
                uldLampData.ColorIndex = values.ColorIndex;
                uldLampData.Socket = values.SocketType;
                uldLampData.LampType = values.ILCOS;
            }
            else if (lampData.Module != null)
            {
                SetTexts(uldLampData.Name, lampData.Module, LanguageDependentInfoTypes.Name);
                uldLampData.LampLoad = lampData.Module.TotalLoad;
                // As Article.GetFluxFromLeo: each channel's lamp flux times its equipment's lamp count.
                uldLampData.TotalFlux = lampData.Module.Channels.Sum(c => (c.Lamp?.LampData?.Flux ?? 0) * (c.Equipment?.NoLamps ?? 0));
            }

            return uldLampData;
        }

        /// <summary>
        /// Writes the dial-defined texts of one type, with their translations, by language.
        /// </summary>
        private static void SetTexts(IndexedString texts, BasicObject owner, LanguageDependentInfoTypes type)
        {
            foreach (LanguageDependentInformation ldi in owner.LangDepInfos.Where(l => l.InformationTypeID == (int)type && l.DialDefined == 1))
            {
                texts[ldi.LangID] = ldi.Content;
                foreach (var translation in ldi.Translations)
                    texts[translation.Key] = translation.Value;
            }
        }

        /// <summary>
        /// The article's user properties (UserPropertyProvider.SetUserProperties); the accessories join
        /// them only now. Texts are written as they are, other values (the accessory container) as JSON.
        /// </summary>
        private static void AddUserProperties(IProductDisp6 product, Article article)
        {
            if (LazyULDAccessories.CallBacks.TryRemove(article.ID, out var loadAccessories))
                loadAccessories();

            var settings = new JsonSerializerSettings { ContractResolver = new SkipEmptyContractResolver() };
            foreach (UserProperty property in article.UserProperties ?? new List<UserProperty>())
            {
                string value = property.Value as string ?? JsonConvert.SerializeObject(property.Value, settings);
                product.AddUserDefinedProperty(property.Name, property.LangId, property.DisplayName, value);
            }
        }
    }
}
