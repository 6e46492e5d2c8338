/*
 * Lists supported file types as enum members with implicit values counted from zero in declaration
 * order, so inserting or reordering members shifts the number of every later one.
 */
namespace FileAssociation {
    public enum SupportedFileType {
        sftMDS,
        sftMDF,
        sftMDX,
        sftISO,
        sftISOWV,
        sftIMG,
        sftISZ,
        sftB5T,
        sftB6T,
        sftBWT,
        sftCCD,
        sftCDI,
        sftCUE,
        sftNRG,
        sftAPE,
        sftFLAC,
        sftVHD,
        sftTC,
        sftHC,
        sftVMDK,
        sftiSCSI,
        sftZIP,
        sftVDI,
        sftRAR,
        sft7Z,
        sft7Z001,
        sftWIM,
        sftDAA,
        sftBIN,
        sftUIF
    }
}
