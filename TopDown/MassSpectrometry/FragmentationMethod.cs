/*
 * Holds a fragmentation method's id, description and PSI-MS accession, all fixed at construction;
 * InMemoryCoreInformationProvider builds one from each fragmentation method entry in its data.
 */
namespace TopDown.MassSpectrometry
{
    public class FragmentationMethod : IFragmentationMethod
    {
        public FragmentationMethod(string id, string description, string psiControlledVocabulary)
        {
            Id = id;
            Description = description;
            PsiControlledVocabulary = psiControlledVocabulary;
        }

        public string Id { get; }

        public string Description { get; }

        public string PsiControlledVocabulary { get; }
    }
}
