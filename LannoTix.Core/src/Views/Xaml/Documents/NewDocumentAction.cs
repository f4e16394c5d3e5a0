/*
 * New document choices: None 0, TakePhoto 1, PickPhoto 2, Document 3.
 */
namespace LannoTix.Core.Views.Xaml.Documents;

public enum NewDocumentAction
{
    None,
    TakePhoto,
    PickPhoto,
    Document,
}
