/// <summary>
/// What a tag's text is, for <see cref="TagElement"/>: ordinary text, or a response-style label
/// (the section labels of machine and directory windows).
/// </summary>
public enum ContentType
{
    Plain,
    Response,
}
