// The engine's SupportedFileType and FileAssociation's have the same members: files that import
// EngineLib get FileAssociation's, the one type both sides use.
global using SupportedFileType = FileAssociation.SupportedFileType;
