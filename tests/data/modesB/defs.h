#define BAR 2
#if BAR == 2
#define R4 bar_is_2
#else
#define R4 bar_not_2
#endif
