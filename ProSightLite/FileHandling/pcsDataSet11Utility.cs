/*
 * Converts between the main view model and a PCML 1.1 data set in both directions. LoadState reads
 * the first experiment and pushes protein, precursor, fragment, tolerance, fragmentation method
 * and fixed-modification choices into the view model. It then resolves terminal and positional
 * modifications through the view model's InformationProvider and passes them to
 * FillInSequenceIfNeeded. GetState builds a new data set with one experiment from the view model
 * and application settings, including the modification sources it references. Residue positions
 * are zero-based in the view model and one-based in the file, so each direction shifts them by
 * one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TopDown;
using TopDown.Biochemistry;
using TopDown.IO.Pcml11;
using TopDown.Tools;

namespace ProSightLite.FileHandling
{
    public static class pcsDataSet11Utility
    {
        /// <summary>
        /// Extension on MainViewModel. Only the first experiment is read, and an empty experiment
        /// list throws before the view model is touched.
        /// </summary>
        public static void LoadState(this ViewModels.MainViewModel vm, pcsDataSet11 p)
        {
            var experiment = p.experimentList.FirstOrDefault();
            if (experiment == null)
                throw new Exception("PCML must have at least one experiment.");

            var instrument = p.metadata.instrument;
            var sampleProcessing = p.metadata.sampleProcessing;

            vm.ProteinAccession = experiment.hypothesis.sequence.UniProtID;
            vm.ProteinDescription = experiment.hypothesis.sequence.name;
            vm.ProteinSequence = experiment.hypothesis.sequence.Value;

            // A mass of zero or less leaves PrecursorMass null. GetState writes null as 0, so an
            // absent precursor survives a save and reload.
            vm.PrecursorMass = experiment.observations.precursor.mass > 0 ? experiment.observations.precursor.mass : default(double?);
            // Masses are written one per line in invariant culture, so the decimal mark is always
            // '.', which is the form the regex in GetState reads back.
            vm.FragmentText = string.Join(Environment.NewLine, experiment.observations.fragmentList.fragment.Select(x => x.mass.ToString(CultureInfo.InvariantCulture)));
            // The tolerance is rebuilt as text, value followed by unit name, and parsed by
            // Tolerance.Create; for example 10 with ppm gives "10ppm" and 0.02 with Da gives
            // "0.02Da".
            vm.FragmentTolerance = Tolerance.Create(instrument.fragmentTolerance.value.ToString(CultureInfo.InvariantCulture) + instrument.fragmentTolerance.type.ToString());
            // Charge 0 means neutral and any other charge selects the +1 option. These two flags
            // are the only precursor charge states, and GetState writes them back as 0 or 1.
            vm.IsNeutralMass = experiment.observations.precursor.charge == 0;
            vm.IsPlusOneChargeMass = !vm.IsNeutralMass;
            // Any mass type other than Monoisotopic is treated as Average.
            vm.PrecursorMassType = experiment.observations.precursor.type == TopDown.IO.Pcml11.massType.Monoisotopic ? MassType.Monoisotopic : MassType.Average;

            var fragmentationMethod = experiment.observations.fragmentList.fragmentationMethod;

            if (fragmentationMethod == "UVPD")
            {
                //UVPD is not an allowed fragmentation type anymore so it should be converted to "UVPD 9" if present
                fragmentationMethod = "UVPD 9"; 
            }

            // Only the first method whose Id matches is checked, and others are not unchecked
            // here. If nothing matches, the selection stays as it was. GetState later requires
            // exactly one checked method.
            foreach (var fragmentationMethodViewModel in vm.FragmentationMethods)
            {
                if (fragmentationMethodViewModel.Value.Id == fragmentationMethod)
                {
                    fragmentationMethodViewModel.IsChecked = true;
                    // The selected method is derived from the IsChecked flags, so bindings on it
                    // need an explicit notification.
                    vm.RaisePropertyChanged(nameof(vm.SelectedFragmentationMethod));
                    break;
                }
            }

            // Collects residue-to-modification pairs for FillInSequenceIfNeeded. If the file lists
            // two fixed modifications for the same residue, Add throws.
            var aminoAcidsToModifications = new Dictionary<TopDown.Biochemistry.IResidue, IModification>();
            // Resets each residue row to its first entry. That is where the zero-id "None"
            // modification sits, as the row built for a new residue below shows. File entries are
            // then applied on top of this reset.
            foreach (var fixedModification in vm.FixedModifications)
            {
                var noModificationViewModel = fixedModification.Modifications.FirstOrDefault();
                if (noModificationViewModel != null) noModificationViewModel.IsChecked = true;
            }

            if (sampleProcessing.fixedModificationList.Length > 0)
            {
                foreach (var fixedModification in sampleProcessing.fixedModificationList)
                {
                    // Only the first character of the amino acid text is used, and it is matched
                    // against each row's Symbol.
                    var residue = fixedModification.aminoAcid[0];
                    var sourceId = fixedModification.modificationSourceID;
                    var modificationId = fixedModification.modificationID;

                    var found = false;
                    foreach (var fixedModificationsAminoAcidViewModel in vm.FixedModifications)
                    {
                        if (fixedModificationsAminoAcidViewModel.AminoAcid.Symbol != residue) continue;
                        found = true;
                        var foundModification = false;
                        foreach (var fixedModificationViewModel in fixedModificationsAminoAcidViewModel.Modifications)
                        {
                            var modification = fixedModificationViewModel.Value;
                            // A match needs both the modification id and the source set id,
                            // because the same id can occur in different sets.
                            if (modification.ModificationId == modificationId && modification.ModificationSetId == sourceId)
                            {
                                // The "None" entry is unchecked explicitly, so the row does not
                                // show both no modification and a real one.
                                fixedModificationsAminoAcidViewModel.Modifications[0].IsChecked = false;
                                fixedModificationViewModel.IsChecked = true;
                                foundModification = true;
                                aminoAcidsToModifications.Add(fixedModificationsAminoAcidViewModel.AminoAcid, modification);
                                break;
                            }
                        }

                        // If the residue row exists but lacks this modification, the provider is
                        // asked for it. A found one is inserted at index 1, directly after "None",
                        // and checked. If the lookup returns null, the row stays on "None" and
                        // nothing is added to the dictionary.
                        if (!foundModification)
                        {
                            var modification = vm.InformationProvider.GetModification(sourceId, modificationId);

                            if (modification != null)
                            {
                                fixedModificationsAminoAcidViewModel.Modifications[0].IsChecked = false;

                                var fixedModificationViewModel = new ModificationViewModel(residue)
                                {
                                    Value = modification,
                                    IsChecked = true
                                };

                                fixedModificationsAminoAcidViewModel.Modifications.Insert(1, fixedModificationViewModel);

                                aminoAcidsToModifications.Add(fixedModificationsAminoAcidViewModel.AminoAcid, modification);
                            }
                            // we have a modification source which we don't know, just skip it
                        }
                    }

                    // we don't even have an amino acid for this residue, add one
                    if (!found)
                    {
                        // No row exists for this residue yet. It is only created when the provider
                        // knows the modification.
                        var modification = vm.InformationProvider.GetModification(sourceId, modificationId);
                        if (modification != null)
                        {
                            // The new row copies the layout of existing rows: a zero-id "None"
                            // entry at index 0 and the loaded modification, checked, at index 1.
                            // GetState skips id-0 entries, so "None" is never saved.
                            var fixedModificationAminoAcid = new ModificationsAminoAcidViewModel {AminoAcid = vm.InformationProvider.GetResidue(residue), Modifications = new System.Collections.ObjectModel.ObservableCollection<ModificationViewModel>{new ModificationViewModel(residue){Value = new Modification("None", 0, "No Modification", null, 0d, 0d, new [] { residue }, default(ModificationTerminalSpecificity))}, new ModificationViewModel(residue){ Value = modification, IsChecked = true} }};

                            aminoAcidsToModifications.Add(fixedModificationAminoAcid.AminoAcid, modification);
                            vm.FixedModifications.Add(fixedModificationAminoAcid);
                        }
                    }

                }
            }

            // The non-zero fixed-modification view depends on the IsChecked flags changed above,
            // so it is refreshed once after all rows are updated.
            vm.RaisePropertyChanged(nameof(vm.SelectedNonZeroFixedModifications));

            // Each terminus takes its library modification if one is referenced, otherwise its
            // custom one, otherwise null.
            var nTerminal = GetTerminalModification(vm, experiment.hypothesis.nTerminalModification, experiment.hypothesis.nTerminalCustomModification);
            var cTerminal =  GetTerminalModification(vm, experiment.hypothesis.cTerminalModification, experiment.hypothesis.cTerminalCustomModification);
            
            // Sequence modifications are only applied when a sequence was loaded, because their
            // positions index into it.
            if (!string.IsNullOrEmpty(vm.ProteinSequence))
            {
                vm.FillInSequenceIfNeeded(aminoAcidsToModifications, GetModifications(vm, experiment.hypothesis), nTerminal, cTerminal);
            }
        }

        /// <summary>
        /// A library reference wins even when the provider returns null for it, in which case the
        /// result is null. The custom definition is used only when no reference exists.
        /// </summary>
        private static IModification GetTerminalModification(ViewModels.MainViewModel vm, terminalModification modification,
            customTerminalModification customModification)
        {
            IModification terminalModification = null;

            if (modification != null)
            {
                terminalModification = vm.InformationProvider.GetModification(modification.modificationSourceID,
                    modification.modificationID);
            }
            else if (customModification != null)
            {
                terminalModification = ProSightLiteCustomModification.Create(
                    customModification.monoisotopicMass,
                    customModification.averageMass,
                    customModification.name,
                    customModification.color
                );
            }

            return terminalModification;
        }

        /// <summary>
        /// Converts the file's one-based locationIndex to a zero-based position, so locationIndex 1
        /// becomes 0, the first residue. Library modifications come first in the result, followed
        /// by custom ones.
        /// </summary>
        private static IEnumerable<IIndexedModification> GetModifications(ViewModels.MainViewModel vm, pcsDataSetExperimentHypothesis hypothesis)
        {
            var modifications = new List<IIndexedModification>();

            // The null-conditional makes a missing list compare as false instead of throwing.
            if (hypothesis.modificationList?.Length > 0)
            {
                modifications.AddRange(
                    hypothesis.modificationList.Select(mod =>
                        new IndexedModification(vm.InformationProvider.GetModification(mod.modificationSourceID, mod.modificationID), mod.locationIndex - 1)));
            }

            if (hypothesis.customModificationList != null)
            {
                foreach (var customModification in hypothesis.customModificationList)
                {
                    var modification = ProSightLiteCustomModification.Create(customModification.monoisotopicMass, customModification.averageMass, customModification.name, customModification.color);

                    // Subscribing lets the view model react when the user later edits this custom
                    // modification.
                    modification.PropertyChanged += vm.HandleCustomModificationPropertyChanged;

                    modifications.Add(new IndexedModification(modification, customModification.locationIndex - 1));
                }
            }

            return modifications;
        }

        /// <summary>
        /// Builds a complete data set from scratch on each call. Unlike LoadState, it is not an
        /// extension method.
        /// </summary>
        public static pcsDataSet11 GetState(ViewModels.MainViewModel vm)
        {
            var p = new pcsDataSet11 {metadata = new pcsDataSetMetadata(), version = 1.1};

            // Contact and instrument details come from saved application settings, not from the
            // view model.
            p.metadata.contact = new pcsDataSetMetadataContact
            {
                guid = Properties.Settings.Default.Guid.ToString(),
                name = Properties.Settings.Default.UserName,
                organization = Properties.Settings.Default.Organization,
                address = Properties.Settings.Default.Address,
                URL = Properties.Settings.Default.Url,
                email = Properties.Settings.Default.Email
            };

            // Precursor tolerance and calibration offset are written as default objects. Only the
            // fragment tolerance comes from the view model, and any unit other than parts per
            // million is written as Da.
            p.metadata.instrument = new pcsDataSetMetadataInstrument
            {
                manufacturer = Properties.Settings.Default.InstrumentManufacturer,
                model = Properties.Settings.Default.InstrumentModel,
                precursorTolerance = new toleranceType(),
                fragmentTolerance = new toleranceType
                {
                    value = vm.FragmentTolerance.Value,
                    type = vm.FragmentTolerance.Unit == MassUnit.PartsPerMillion
                        ? toleranceTypeType.ppm
                        : toleranceTypeType.Da
                },
                constantcalibrationOffset = new toleranceType()
            };

            p.metadata.sampleProcessing = new pcsDataSetMetadataSampleProcessing();

            var fixedModifications = new List<pcsDataSetMetadataSampleProcessingFixedModification>();

            foreach (var fixedResidue in vm.FixedModifications)
            {
                foreach (var fixedModificationViewModel in fixedResidue.Modifications)
                {
                    // Unchecked entries and id-0 entries (the "None" rows) are skipped. A row with
                    // several checked entries writes one entry for each.
                    if (fixedModificationViewModel.IsChecked && fixedModificationViewModel.Value.ModificationId != 0)
                    {
                        fixedModifications.Add(new pcsDataSetMetadataSampleProcessingFixedModification
                        {
                            modificationSourceID = fixedModificationViewModel.Value.ModificationSetId,
                            modificationID = fixedModificationViewModel.Value.ModificationId,
                            aminoAcid = fixedResidue.AminoAcid.Symbol.ToString()
                        });
                    }
                }
            }

            p.metadata.sampleProcessing.fixedModificationList = fixedModifications.ToArray();

            var experiment = new pcsDataSetExperiment
            {
                id = 1, 
                hypothesis = new pcsDataSetExperimentHypothesis(),
                observations = new pcsDataSetExperimentObservations()
            };

            p.experimentList = new[] {experiment};

            // A null precursor mass is written as 0, which LoadState reads back as null. Charge is
            // 0 for neutral and 1 otherwise.
            experiment.observations.precursor = new pcsDataSetExperimentObservationsPrecursor
            {
                mass = vm.PrecursorMass.GetValueOrDefault(), 
                type = vm.PrecursorMassType == MassType.Monoisotopic ? massType.Monoisotopic: massType.Average,
                charge = vm.IsNeutralMass ? 0 : 1
            };

            experiment.observations.fragmentList = new pcsDataSetExperimentObservationsFragmentList
            {
                fragmentationMethod = vm.FragmentationMethods.Single(x => x.IsChecked).Value.Id,
                type = massType.Monoisotopic,
                charge = 0,
                intensityScale = pcsDataSetExperimentObservationsFragmentListIntensityScale.absolute
            };

            // Commas are removed first, so thousands separators vanish: "1,234.56" becomes
            // 1234.56. The regex then takes each run of digits with an optional decimal part, so
            // spaces, tabs or line breaks separate values. A minus sign or exponent is not
            // captured.
            var regex = new Regex(@"\d+\.?\d*");
            var matches = regex.Matches(vm.FragmentText.Replace(",", string.Empty));

            experiment.observations.fragmentList.fragment = new pcsDataSetExperimentObservationsFragmentListFragment[matches.Count];

            // Fragment ids are one-based, and every intensity is 1 because the text holds masses
            // only.
            for (var i = 0; i < matches.Count; i++)
            {
                var value = matches[i];
                
                experiment.observations.fragmentList.fragment[i] = new pcsDataSetExperimentObservationsFragmentListFragment
                {
                    id = Convert.ToUInt32(i+1),
                    mass = Convert.ToDouble(value.Value, CultureInfo.InvariantCulture),
                    intensity = 1
                };
            }

            experiment.hypothesis.sequence = new pcsDataSetExperimentHypothesisSequence
            {
                UniProtID = vm.ProteinAccession,
                name = vm.ProteinDescription,
                Value = vm.ProteinSequence
            };

            // Tracks every source set referenced by saved modifications, so that only those
            // sources are listed in the metadata at the end.
            var modificationSetIds = new HashSet<string>(fixedModifications.Select(x => x.modificationSourceID));

            // SingleOrDefault throws if the terminus holds more than one modification. A custom
            // modification with zero monoisotopic mass is not written. Name and color are set only
            // when they differ from the defaults and are null otherwise. An average mass of 0
            // marks it as unspecified.
            if (vm.SequenceDisplayInfo.NTerminus.IsModified)
            {
                if (vm.SequenceDisplayInfo.NTerminus.Modifications.SingleOrDefault() is IModificationIdentifier modification)
                {
                    if (modification is ProSightLiteCustomModification proSightModification)
                    {
                        if (proSightModification.CustomMonoisotopicMass != 0)
                        {
                            experiment.hypothesis.nTerminalCustomModification = new customTerminalModification
                            {
                                name = proSightModification.Name != ProSightLiteCustomModification.DefaultName ? proSightModification.Name : null,
                                color = proSightModification.ModificationType?.Color != ProSightLiteCustomModification.DefaultColor
                                    ? proSightModification.ModificationType.Color
                                    : null,
                                averageMass = proSightModification.CustomAverageMass,
                                averageMassSpecified = proSightModification.CustomAverageMass != 0,
                                monoisotopicMass = proSightModification.CustomMonoisotopicMass
                            };
                        }
                    }
                    else
                    {
                        // Library modifications are saved as a source and id reference, and their
                        // set is recorded. Custom ones add no set.
                        experiment.hypothesis.nTerminalModification = new terminalModification
                        {
                            modificationSourceID = modification.ModificationSetId,
                            modificationID = modification.ModificationId
                        };

                        modificationSetIds.Add(modification.ModificationSetId);
                    }
                }
            }

            // Mirrors the N-terminal handling above for the C terminus.
            if (vm.SequenceDisplayInfo.CTerminus.IsModified)
            {
                if (vm.SequenceDisplayInfo.CTerminus.Modifications.SingleOrDefault() is IModificationIdentifier modification)
                {
                    if (modification is ProSightLiteCustomModification proSightModification)
                    {
                        if (proSightModification.CustomMonoisotopicMass != 0)
                        {
                            experiment.hypothesis.cTerminalCustomModification = new customTerminalModification
                            {
                                name = proSightModification.Name != ProSightLiteCustomModification.DefaultName ? proSightModification.Name : null,
                                color = proSightModification.ModificationType?.Color != ProSightLiteCustomModification.DefaultColor ? proSightModification.ModificationType.Color : null,
                                averageMass = proSightModification.CustomAverageMass,
                                averageMassSpecified = proSightModification.CustomAverageMass != 0,
                                monoisotopicMass = proSightModification.CustomMonoisotopicMass
                            };
                        }
                    }
                    else
                    {
                        experiment.hypothesis.cTerminalModification = new terminalModification
                        {
                            modificationSourceID = modification.ModificationSetId,
                            modificationID = modification.ModificationId
                        };

                        modificationSetIds.Add(modification.ModificationSetId);
                    }
                }
            }

            var internalModifications = new List<pcsDataSetExperimentHypothesisModification>();
            var internalCustomModifications = new List<pcsDataSetExperimentHypothesisCustomModification>();

            var seqList = vm.SequenceDisplayInfo.Sequence;

            // locationIndex is i + 1, so the first residue (i = 0) is saved as 1. This matches the
            // minus one in GetModifications.
            for (var i = 0; i < seqList.Count; i++)
            {
                // Residues with a null modification list are skipped, and a residue with more than
                // one modification makes SingleOrDefault throw.
                if (seqList[i].Modifications?.SingleOrDefault() is IModificationIdentifier modification)
                {
                    if (modification is ProSightLiteCustomModification proSightModification)
                    {
                        if (proSightModification.CustomMonoisotopicMass != 0)
                        {
                            internalCustomModifications.Add(
                                new pcsDataSetExperimentHypothesisCustomModification
                                {
                                    name = proSightModification.Name != ProSightLiteCustomModification.DefaultName
                                        ? proSightModification.Name
                                        : null,
                                    color = proSightModification.ModificationType?.Color != ProSightLiteCustomModification.DefaultColor
                                        ? proSightModification.ModificationType.Color
                                        : null,
                                    averageMass = proSightModification.CustomAverageMass,
                                    averageMassSpecified = proSightModification.CustomAverageMass != 0,
                                    monoisotopicMass = proSightModification.CustomMonoisotopicMass,
                                    locationIndex = (i + 1)
                                }
                            );
                        }
                    }
                    else
                    {
                        modificationSetIds.Add(modification.ModificationSetId);

                        internalModifications.Add(new pcsDataSetExperimentHypothesisModification
                        {
                            modificationSourceID = modification.ModificationSetId,
                            modificationID = modification.ModificationId,
                            locationIndex = (i + 1)
                        });
                    }
                }
            }

            // The library list is always written, possibly empty. The custom list is only set when
            // it has entries and otherwise stays unset.
            experiment.hypothesis.modificationList = internalModifications.ToArray();

            if (internalCustomModifications.Count > 0)
                experiment.hypothesis.customModificationList = internalCustomModifications.ToArray();

            // Source entries come from the provider's known sets, filtered to the recorded ids. An
            // id the provider doesn't know gets no source entry.
            var writeModificationSets = vm.InformationProvider.GetModificationSets().Where(x => modificationSetIds.Contains(x.Id));

            p.metadata.modificationSourceList = writeModificationSets.Select(x => new pcsDataSetMetadataModificationSource
            {
                id = x.Id,
                url = x.ModificationUrl
            }).ToArray();

            return p;
        }
    }
}
