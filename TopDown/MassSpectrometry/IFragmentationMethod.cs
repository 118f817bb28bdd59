namespace TopDown.MassSpectrometry
{
    public interface IFragmentationMethod
    {
        string Id { get; }

        string Description { get; }

        /// <summary>
        /// The method's accession in the PSI-MS controlled vocabulary, as "MS:1000133".
        /// </summary>
        string PsiControlledVocabulary { get; }
    }
}
