// The .dta checksum is 017's CRC32 (Isdoc_lib): the same CRC(Stream) the export and import call.
global using CRC32 = Isdoc_lib.CRC32;
