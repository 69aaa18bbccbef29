#define FOO 1
#define EMPTY
#ifdef FOO
#define A yes
#endif
#ifndef FOO
#define B yes
#endif
#ifdef EMPTY
#define C yes
#endif
#ifdef PRE
#define D yes
#endif
