_ulHMI_ListLen:
    .long 10
_staHMI_List:
    .short 1
    .short 2
    .word 0x10
    .short -1
    .zero 2
    .short 8
    .word 0x7fff
    .zero 2
    .short 3
    .short 4
_other:
    .short 9
