/*
 * Imports container rows from an Excel sheet into a Containers entity. The public entry method
 * builds column parameters, each with a validator, plus a rule across columns. Code validators
 * check values against container type, length and width/height dictionaries valid on the document
 * date. The parameters go to ImportFromExcelProvider. If rows come back, they are turned into
 * ContainerInfo entries, either for the given Containers or for the Containers of every goods item
 * of the owning GTD. The string ids in the constants key both the parameter definitions and the
 * later reads of returned column data, so both places must use the same ids.
 */
using Broker.Excel.Models;
using Broker.Excel.Services;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Broker.GTD.R2.G31Components.Services
{
    /// <summary>
    /// Holds no state apart from constant ids, so an instance can be reused for any number of
    /// imports.
    /// </summary>
    public class ContainerExcelImportService
    {
        //параметры для импорта контейнеров
        private const string _containerTypeId = "container_type";
        /// <summary>
        /// Ids shared by PrepareImportParameters and AssignDataToContainers; renaming one here
        /// changes both the column definition and the lookup of its imported data.
        /// </summary>
        private const string _containerLengthTypeId = "container_length";
        private const string _containerWidthHeightTypeId = "container_width_height";
        private const string _containerNumberId = "container_number";
        private const string _containerPartId = "container_part";

        /// <summary>
        /// Импорт контейнеров с экселя и присваивание их в сущность контейнера
        /// </summary>
        /// <param name="containers">сущность контейнера</param>
        public void ImportFromExcelAndAssingData(Containers containers)
        {
            var importParams = this.PrepareImportParameters(containers);

            // A false result from the provider leaves the containers untouched, just as an empty
            // or null return does.
            if (ImportFromExcelProvider.TryImportFromExcel(importParams, out ExcelImportReturnDataBuilder returnedData))
            {
                // пусто или вернулся null, значит пользователь отменил импорт
                if (returnedData == null || returnedData.RowsCount == 0) return;


                AssignDataToContainers(containers, returnedData);
            }
        }

        /// <summary>
        /// Подготовка параметров импорта
        /// </summary>
        private ExcelImportParametersBuilder PrepareImportParameters(Containers containers)
        {
            // The document date selects which version of each reference dictionary the code
            // validators check against.
            DateTime docDate = GTDService.GetDocumentDate(containers);

            // The three dictionaries are fetched once here and captured by the validator lambdas,
            // so each cell check reuses them rather than loading them again.
            var containerTypeDictionary = Dictionarys.GetDictionary(77, docDate) as sprContainerTypes;
            var containerLengthDictionary = Dictionarys.GetDictionary(75, docDate) as sprContainerLengths;
            var containerWidthHeightDictionary = Dictionarys.GetDictionary(76, docDate) as sprContainerHeightsWidths;

            var importParams = ExcelImportParametersBuilder.Init()
                .AddParameter<string>(_containerTypeId,
                              "Код типа контейнера",
                              validatePredicate: (value) =>
                              {
                                  // Length is checked before lookup, and the lookup uppercases the
                                  // value. For example, "ab" passes both checks if the dictionary
                                  // has code "AB", while "abc" fails on length alone.
                                  if (value.Length > 2)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Значение кода типа контейнера {value} не должно превышать 2 символа"
                                      };
                                  }

                                  var existingTypeCode = containerTypeDictionary.GetByCode(value.ToUpper());
                                  if (existingTypeCode == null)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Тип контейнера {value} не существует в справочнике"
                                      };
                                  }

                                  return new ValidationResult
                                  {
                                      IsSuccess = true,
                                      ErrorMessage = null
                                  };
                              })
                .AddParameter<string>(_containerLengthTypeId,
                              "Код размеров контейнера (длина)",
                              validatePredicate: (value) =>
                              {
                                  // Length codes are limited to one character and matched
                                  // case-insensitively through ToUpper, as for the type code.
                                  if (value.Length > 1)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Значение кода длины {value} не должно превышать 1 символ"
                                      };
                                  }

                                  var existingLengthCode = containerLengthDictionary.GetByCode(value.ToUpper());
                                  if (existingLengthCode == null)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Длина контейнера {value} не существует в справочнике"
                                      };
                                  }

                                  return new ValidationResult
                                  {
                                      IsSuccess = true,
                                      ErrorMessage = null
                                  };
                              })
                .AddParameter<string>(_containerWidthHeightTypeId,
                              "Код размеров контейнера (ширина/высота)",
                              validatePredicate: (value) =>
                              {
                                  // Same one-character limit and uppercase dictionary lookup as
                                  // the length code, against the width/height dictionary.
                                  if (value.Length > 1)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Значение кода ширины/высоты {value} не должно превышать 1 символ"
                                      };
                                  }

                                  var existingWidthHeightCode = containerWidthHeightDictionary.GetByCode(value.ToUpper());
                                  if (existingWidthHeightCode == null)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Ширина-высота контейнера {value} не существует в справочнике"
                                      };
                                  }

                                  return new ValidationResult
                                  {
                                      IsSuccess = true,
                                      ErrorMessage = null
                                  };
                              })
                .AddParameter(_containerPartId,
                              "Признак полноты загрузки контейнера\n1-весь контейнер 2-часть контейнера",
                              string.Empty,
                              validatePredicate: (value) =>
                              {
                                  // Accepted values are exactly "1", an empty string, "2" or
                                  // "часть" in any letter case. For example, "ЧАСТЬ" passes
                                  // through ToLower, while "3" or "весь" fail.
                                  if (value != "1" && value != string.Empty && value != "2" && value.ToLower() != "часть")
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Значение {value} не подходит для импорта в параметр часть контейнера"
                                      };
                                  }

                                  return new ValidationResult
                                  {
                                      IsSuccess = true,
                                      ErrorMessage = null
                                  };
                              })
                .AddParameter(_containerNumberId,
                              "Номер контейнера",
                              string.Empty,
                              validatePredicate: (value) =>
                              {
                                  // The container number is checked only for length, up to 17
                                  // characters, with no dictionary lookup.
                                  if (value.Length > 17)
                                  {
                                      return new ValidationResult
                                      {
                                          IsSuccess = false,
                                          ErrorMessage = $"Номер контейнера {value}  превышает длину в 17 символов"
                                      };
                                  }

                                  return new ValidationResult
                                  {
                                      IsSuccess = true,
                                      ErrorMessage = null
                                  };
                              })
                .AddRule("Должны быть выбраны типы длины И ширины/высоты, или не выбраны вовсе",
                         validatePredicate: (selectedIds) =>
                         {
                             // Length and width/height must be picked together or not at all.
                             // Selected ids {type, length} fail, {type} passes, and {type, length,
                             // width_height} passes.
                             var lengthSelected = false;
                             var widthHeightSelected = false;
                             foreach (var id in selectedIds)
                             {
                                 if (id == _containerLengthTypeId)
                                 {
                                     lengthSelected = true;
                                 }
                                 if (id == _containerWidthHeightTypeId)
                                 {
                                     widthHeightSelected = true;
                                 }
                             }

                             if ((lengthSelected && !widthHeightSelected) || (!lengthSelected && widthHeightSelected))
                             {
                                 return false;
                             }

                             return true;
                         });
            return importParams;
        }

        /// <summary>
        /// Присвоение контейнерам данных с экселя
        /// </summary>
        private void AssignDataToContainers(Containers containers, ExcelImportReturnDataBuilder returnedData)
        {
            // Each column becomes an array indexed by row, and the loops below read index i for
            // every i below RowsCount.
            var contTypes = returnedData.GetDataForParameter<string>(_containerTypeId).ToArray();
            var contLen = returnedData.GetDataForParameter<string>(_containerLengthTypeId).ToArray();
            var contWidth = returnedData.GetDataForParameter<string>(_containerWidthHeightTypeId).ToArray();
            var contNumbers = returnedData.GetDataForParameter<string>(_containerNumberId).ToArray();
            // Part values are converted to bools before any container is touched, so an unexpected
            // value throws before any list is cleared or changed.
            var contParts = ConvertContainerPartsImportValues(returnedData.GetDataForParameter<string>(_containerPartId)).ToArray();

            // In all-goods mode, the Containers' grandparent must be a GTD; otherwise nothing is
            // assigned at all, not even to the given Containers.
            if (returnedData.IsAddImportedToAllGoods)
            {
                BrokerDataClasses.GTD gtd = containers.MainObject.MainObject as BrokerDataClasses.GTD;
                if (gtd != null)
                {
                    // Collects the g31 Containers of every goods item, and each one receives a
                    // full copy of the imported rows.
                    var containersList = gtd.Goodys.Select(g => g.g31.Containers).ToList();

                    foreach (var cont in containersList)
                    {
                        try
                        {
                            // BeginLoad and EndLoad bracket the changes, and EndLoad sits in
                            // finally so it runs even if a row assignment throws.
                            cont.BeginLoad();

                            // With the clear flag the imported rows replace the existing list;
                            // without it they are appended after the existing entries.
                            if (returnedData.IsClearOriginalList)
                            {
                                cont.ContainerInfo.Clear();
                            }

                            for (int i = 0; i < returnedData.RowsCount; i++)
                            {
                                // A new ContainerInfo is created per goods item and row, so no
                                // entry object is shared between two lists.
                                var newInfo = new ContainerInfo(cont.MainObject);

                                // In this branch the number is stored as read, while the three
                                // codes are uppercased.
                                newInfo.ContainerNumber = contNumbers[i];
                                newInfo.ContainerTypeCode = contTypes[i].ToUpper();
                                newInfo.ContainerLengthCode = contLen[i].ToUpper();
                                newInfo.ContainerWidthHeightCode = contWidth[i].ToUpper();
                                newInfo.FullIndicator = contParts[i];

                                cont.ContainerInfo.Add(newInfo);
                            }
                            // The quantity is taken from the list after adding, so it includes
                            // kept entries. For example, 3 existing plus 2 imported without
                            // clearing gives 5.
                            cont.ContainerQuantity = cont.ContainerInfo.Count;
                            // Recalculated after the quantity is set, so the string value reflects
                            // the final list and count.
                            cont.ReCalcStringValue();
                        }
                        finally
                        {
                            cont.EndLoad();
                        }
                    }
                }
            }
            else
            {
                try
                {
                    containers.BeginLoad();

                    if (returnedData.IsClearOriginalList)
                    {
                        containers.ContainerInfo.Clear();
                    }

                    for (int i = 0; i < returnedData.RowsCount; i++)
                    {
                        ContainerInfo newInfo = new ContainerInfo(containers.MainObject);

                        // In this branch the container number is uppercased as well as the codes.
                        newInfo.ContainerNumber = contNumbers[i].ToUpper();
                        newInfo.ContainerTypeCode = contTypes[i].ToUpper();
                        newInfo.ContainerLengthCode = contLen[i].ToUpper();
                        newInfo.ContainerWidthHeightCode = contWidth[i].ToUpper();
                        newInfo.FullIndicator = contParts[i];

                        containers.ContainerInfo.Add(newInfo);
                    }
                    // As above, the count covers both the kept entries and the added ones.
                    containers.ContainerQuantity = containers.ContainerInfo.Count;
                    containers.ReCalcStringValue();
                }
                finally
                {
                    containers.EndLoad();
                }
            }

        }

        /// <summary>
        /// Преобразует код значения Полнота загрузки в соответствующее логическое значение
        /// </summary>
        private IEnumerable<bool> ConvertContainerPartsImportValues(IEnumerable<string> parts)
        {

            // "1" or empty maps to false and "2" or "часть" maps to true, so a true FullIndicator
            // marks a partly loaded container. For example, ["1", "2", ""] gives [false, true,
            // false].
            List<bool> result = new List<bool>();
            foreach (var p in parts)
            {
                if (p == "1" || p == string.Empty)
                {
                    result.Add(false);
                }
                else if (p == "2" || p.ToLower() == "часть")
                {
                    result.Add(true);
                }
                else
                {
                    // This set of values matches the one the part-column validator accepts, so any
                    // other value ends the import with this exception.
                    throw new Exception("Не валидные даныне, проверьте валидатор импортируемых данных");
                }
            }

            return result;
        }
    }
}
